/*
 * Writes one QR code image per item barcode into a configured folder when btnQrCG on the
 * SPBZ_GERARQ form is clicked. The click handler resolves the form and button and calls
 * GeraQRCode. GeraQRCode reads the target folder from @SPBZ_DEFAUTO, queries OITM for barcodes,
 * encodes each one with a single shared encoder and saves it as "<barcode>.jpg". If the folder
 * setting is empty, it shows a message and generates nothing. Status-bar text and a final message
 * box bracket a run that takes place.
 */
using System;
using SAPbouiCOM;
using B1WizardBase;
using Utils;
using System.Windows.Forms;
using MessagingToolkit.QRCode.Codec;
using MessagingToolkit.QRCode.Codec.Data;
using System.Drawing;
using SPBZ_Functions;

namespace IntegracaoSync
{
    public class Button__SPBZ_GERARQ__btnQrCG : B1Item
    {
        public Button__SPBZ_GERARQ__btnQrCG()
        {
            this.FormType = "SPBZ_GERARQ";
            this.ItemUID = "btnQrCG";
        }

        [B1Listener(BoEventTypes.et_CLICK, false)]
        public virtual void OnAfterClick(ItemEvent pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;
         
            SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);

            SAPbouiCOM.Item oItem = oForm.Items.Item("btnQrCG");
            SAPbouiCOM.Button btnQrCG = ((SAPbouiCOM.Button)(oItem.Specific));
            GeraQRCode();
        }

        void GeraQRCode()
        {
            
            QRCodeEncoder encoder = new QRCodeEncoder();

            encoder.QRCodeBackgroundColor = System.Drawing.Color.White;
            encoder.QRCodeForegroundColor = System.Drawing.Color.Black;
            encoder.CharacterSet = "UTF-8";
            encoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
            encoder.QRCodeScale = 6;
            encoder.QRCodeVersion = 0;
            encoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.Q;

            Image img;

            //Recupera Diretorio QrCode da Tabela SPBZ_DEFAUTO
            SAPbobsCOM.Recordset oRecConfig = null;
            oRecConfig = (SAPbobsCOM.Recordset)B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            oRecConfig.DoQuery("SELECT U_DirQrC FROM [@SPBZ_DEFAUTO]");

            // Only the first configuration row is read. An empty U_DirQrC takes the else branch,
            // so the barcode query never runs.
            if (!string.IsNullOrEmpty((oRecConfig.Fields.Item(0).Value).ToString()))
            {
                B1Connections.theAppl.StatusBar.SetText("Processando...", BoMessageTime.bmt_Medium, BoStatusBarMessageType.smt_Success);

                SAPbobsCOM.Recordset oRec = null;
                oRec = (SAPbobsCOM.Recordset)B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                // Rows come sorted by barcode, and placeholder values '-', '.' and '000' are left
                // out. Duplicate barcodes map to the same file name.
                oRec.DoQuery("SELECT CodeBars FROM OITM WHERE CodeBars IS NOT NULL AND CodeBars <> '-' AND CodeBars <> '.' AND CodeBars <> '000' ORDER BY CodeBars");
                string barCode = "";

                while (!oRec.EoF)
                {
                    barCode = ((oRec.Fields.Item(0)).Value).ToString();
                    // Every image is made with the settings set above, so all files share colours,
                    // scale, character set and error-correction level.
                    img = encoder.Encode(barCode);

                    try
                    {
                        // The image goes inside the configured folder, e.g. "C:\QR" and "789123" give
                        // "C:\QR\789123.jpg".
                        img.Save(System.IO.Path.Combine(((oRecConfig.Fields.Item(0)).Value).ToString().Trim(), ((oRec.Fields.Item(0)).Value).ToString().Trim() + ".jpg"));
                    }
                    catch (Exception)
                    {
                        //Se der Erro continua o procedimento e pula o item da vez.
                    }
                    // The image is disposed after the try block whether or not the save succeeded,
                    // because the catch lets the loop go on to the next barcode.
                    img.Dispose();
               
                    oRec.MoveNext();
                }

                oRec = null;

                // Clearing the status bar replaces the "Processando..." text once every row has
                // been visited.
                B1Connections.theAppl.StatusBar.SetText("", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_None);

                B1Connections.theAppl.MessageBox("Processo Finalizado.", 1, "Ok", "", "");
            }
            else
            {
                B1Connections.theAppl.MessageBox("Diretório QrCode não Configurado, configure-o na tela de Configuração da Automação!", 1, "Ok", "", "");
            }

            oRecConfig = null;
         }
    }
}
