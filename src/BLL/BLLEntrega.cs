/*
 * Builds an SAP Business One delivery note, or a draft of one, for a service call and adds it
 * through the DI API. Each row of the form's "DtItemOs" table becomes one line carrying item,
 * quantity, usage, the technician's warehouse, CFOP, the call number and cost codes. The service
 * call supplies the customer, technician and cost codes, and the automation configuration must
 * define a delivery usage. On success it returns the new document key, or an empty string when the
 * company reports none.
 */
using System;
using Utils;
using SAPbouiCOM;
using SAPbobsCOM;
using global::IntegracaoSync.DAL;
using SPBZ_Functions;
using B1WizardBase;

namespace IntegracaoSync.BLL
{
    class BLLEntrega
    {

        /// <summary>
        /// Esboco saves a draft whose object code is a delivery note; Remessa posts the delivery
        /// note itself.
        /// </summary>
        public enum tp_Doc
        {
            Esboco = 1,
            Remessa = 2,
        }

        public string GerarEntrega(DataTable DtOs, int i, int ServiceCallId, Form oForm, tp_Doc TipoDoc, DateTime DataColeta)
        {
            Documents oDocument = null;

            
            if (TipoDoc == tp_Doc.Remessa)
                oDocument = (Documents)B1Connections.diCompany.GetBusinessObject(BoObjectTypes.oDeliveryNotes);
            else
            {
                // A draft must be told which document type it represents, or it will not be saved
                // as a delivery.
                oDocument = (Documents)B1Connections.diCompany.GetBusinessObject(BoObjectTypes.oDrafts);
                oDocument.DocObjectCode = BoObjectTypes.oDeliveryNotes;
            }

            ServiceCalls oSc = (ServiceCalls)B1Connections.diCompany.GetBusinessObject(BoObjectTypes.oServiceCalls);
            DataTable DtItens = oForm.DataSources.DataTables.Item("DtItemOs");
            Matrix MtxItens = (Matrix)oForm.Items.Item("mtxItensOs").Specific;

            DALConfiguracaoAutomacao oDALCfgAut = new DALConfiguracaoAutomacao();
            DALDepositos oDALDepositos = new DALDepositos();
            DALCartaoEquipamento oDALCartaoEqp = new DALCartaoEquipamento();
            DALItens oDALItem = new DALItens();
            DALOrdemServico oDALOrdemServico = new DALOrdemServico();

            // Copies the matrix's on-screen values into its bound data sources, so edits made in
            // the grid are seen when the rows are read.
            MtxItens.FlushToDataSource();

            if (!oSc.GetByKey(ServiceCallId))
                throw new Exception(string.Format("OS {0} não encontrada", ServiceCallId));


            Recordset oRs = oDALCfgAut.RetornaDados();

            // Prefixing a space turns a null value into text before trimming, so a missing or
            // blank usage stops the process here.
            if ((" " + oRs.Fields.Item("U_UtiNf").Value).Trim() == "")
                throw new Exception("Utilização de remessa não definida");


            oDocument.CardCode = oSc.CustomerCode;

            for (int intLin = 0; intLin < DtItens.Rows.Count; intLin++)
            {
                oDocument.DocDate = DataColeta;
                oDocument.Lines.ItemCode = oDALItem.RetornaCodigoItem((" " + DtItens.Columns.Item("colCdProd").Cells.Item(intLin).Value).Trim());
                // Quantities are read as text and parsed by TropicalizaNumero, so both "2.5" and
                // "2,5" give 2.5.
                oDocument.Lines.Quantity = BLLFuncoes.TropicalizaNumero((" " + DtItens.Columns.Item("colQtdApn").Cells.Item(intLin).Value).Trim());
                oDocument.Lines.Usage = oDALCfgAut.RetornaUtilizacao();
                
                // Recupera o código de depósito atravez do técnico
                oDocument.Lines.WarehouseCode = oDALDepositos.RetornaDeposito(oSc.TechnicianCode.ToString());
                oDocument.Lines.CFOPCode = "5949";
                oDocument.Lines.UserFields.Fields.Item("U_SBZ_Os").Value = ("" + oSc.ServiceCallID).Trim();

                // Any exception while filling the four cost codes is ignored, and the line is
                // still added without the codes not yet set.
                try
                {
                    oDocument.Lines.CostingCode = oSc.CustomerCode;
                    oDocument.Lines.CostingCode2 = oDALOrdemServico.RetornaCentroCustoColetor(oSc.CustomerCode);
                    oDocument.Lines.CostingCode3 = oSc.ItemCode;
                    oDocument.Lines.CostingCode4 = oDALOrdemServico.RetornaRegraDistribuicao(oSc.ProblemType);
                }
                catch
                {
                }

                // Each row's values are written to the current line, and Add then opens a new line
                // for the next row.
                oDocument.Lines.Add();
            }

			if( Utils.Funcoes.IsMultiFilial() )
			oDocument.BPL_IDAssignedToInvoice = oDALCartaoEqp.RetornaFilialByCall(ServiceCallId);

            // Add returns 0 on success; any other value raises an exception with the company's
            // last error text.
            int iRet = oDocument.Add();

            if (iRet != 0)
                throw new Exception(B1Connections.diCompany.GetLastErrorDescription());

            if (B1Connections.diCompany.GetNewObjectKey() == "" || B1Connections.diCompany.GetNewObjectKey() == "0")
            {
                return "";
            }
            else
            {
                return B1Connections.diCompany.GetNewObjectKey();
            }

        }

        
    }
}
