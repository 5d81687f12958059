/*
 * GerarArquivosTrabalho runs the three private writers for the Trabalho order type in order, item,
 * procedure sequence, then calls AtualizaOS for that type. The writers produce the same three
 * append-mode, code page 1252, pipe-delimited files as the separation export. They take the
 * subfolder straight from the row's Technician field, with no customer or branch lookup. Only the
 * order writer throws on an empty recordset or on a blank source warehouse.
 */
#region Using

using System;
using System.Text;
using System.Windows.Forms;

#endregion

namespace IntegracaoSync.BLL
{
    /// <summary>
    /// Writes the work (Trabalho) export. Each line is appended to the file in the folder named
    /// after its own technician.
    /// </summary>
    internal class BLLArquivoTrabalho
    {
        /// <summary>
        /// Writes each order line to its technician's folder. The third field is Name instead of
        /// the fixed Separacao word.
        /// </summary>
        private void GerarArquivoOs(SAPbouiCOM.Form oForm)
        {

            SAPbobsCOM.Recordset oRst;
            StringBuilder OS = new StringBuilder();

            oRst = new DAL.DALOrdemServico().RetornaOs(DAL.DALOrdemServico.tp_Os.Trabalho);

            if (oRst.RecordCount == 0)
            {
                throw new Exception("Não há ordens de serviços pendentes");
            }

            string Tecnico = "";

            while (!oRst.EoF)
            {
                OS.Clear();
                OS.Append(oRst.Fields.Item("CallId").Value.ToString().Trim());
                OS.Append("|");
                OS.Append(oRst.Fields.Item("CardName").Value.ToString().Trim());
                OS.Append("|");
                OS.Append(oRst.Fields.Item("Name").Value.ToString().Trim());
                OS.Append("|");
                OS.Append(oRst.Fields.Item("WhsCode").Value.ToString().Trim());
                OS.Append("|");
                // The serial number is preferred; the item code is written only when InternalSN is
                // blank after trimming.
                if (string.IsNullOrEmpty(oRst.Fields.Item("InternalSN").Value.ToString().Trim()))
                    OS.Append(oRst.Fields.Item("itemCode").Value.ToString().Trim());
                else
                    OS.Append(oRst.Fields.Item("InternalSN").Value.ToString().Trim());

                var dalConfAut = new DAL.DALConfiguracaoAutomacao();
                var deposito = new DAL.DALDepositos();
                OS.Append("|");
                SAPbobsCOM.Recordset oRecCfgAut = dalConfAut.RetornaDados();
                // The check runs inside the loop, so a blank U_DepOri throws on the first row,
                // before any line of this run is written.
                if (oRecCfgAut.Fields.Item("U_DepOri").Value.ToString().Trim() == "")
                {
                    throw new Exception("Depósito de origem não definido");
                }
                string depos = oRecCfgAut.Fields.Item("U_DepOri").Value.ToString().Trim();

                // A non-blank customer warehouse replaces the company one; only without it is the
                // branch warehouse tried, and only on a multi-branch database.
                var depositoCliente = deposito.RetornaDepositoCliente(oRst.Fields.Item("customer").Value.ToString().Trim());
                if (!string.IsNullOrWhiteSpace(depositoCliente))
                    depos = depositoCliente;
                else
                {
                    if (Utils.Funcoes.IsMultiFilial())
                    {
                        var depositoFilial = deposito.RetornaDepositoFilial(oRst.Fields.Item("U_SBZ_BPLId").Value.ToString().Trim());
                        if (!string.IsNullOrWhiteSpace(depositoFilial))
                            depos = depositoFilial;
                    }
                }

                OS.Append(depos);
                OS.AppendLine(""); //pula linha
                Tecnico = oRst.Fields.Item("Technician").Value.ToString().Trim();

                // The folder is the trimmed Technician value: Caminho C:\Export and Technician 14
                // give C:\Export\14. An empty Technician leaves a trailing separator, so the files
                // go into the base folder itself.
                string Caminho = string.Format("{0}\\{1}", oForm.DataSources.UserDataSources.Item("Caminho").Value.ToString().Trim(),Tecnico);

                //Verifica se a pasta existe, caso não exista deve ser criada
                if (!System.IO.Directory.Exists(Caminho))
                {
                    System.IO.Directory.CreateDirectory(Caminho);
                }

                // Append mode keeps earlier runs' lines. The file is opened per row because each
                // row can belong to a different technician.
                System.IO.StreamWriter SW = new System.IO.StreamWriter(string.Format("{0}\\{1}", Caminho, "Ordem_Servico.txt"), true,
                                                                           Encoding.GetEncoding(1252));
                SW.Write(OS);
                SW.Close();
                oRst.MoveNext();
            }


            
        }
        /// <summary>
        /// Writes CallId|ItemCode|Quantity|U_Prateleira|WhsCode per row into Itens_OS.txt under the
        /// row's technician folder. With no rows it writes nothing and raises no exception, so a
        /// run can produce an order file without an item file.
        /// </summary>
        private void GerarArquivoItensOs(SAPbouiCOM.Form oForm)
        {
            SAPbobsCOM.Recordset oRst;
            StringBuilder IOS = new StringBuilder();

            oRst = new DAL.DALOrdemServico().RetornaItensOs(DAL.DALOrdemServico.tp_Os.Trabalho);

            string Tecnico = "";

            while (!oRst.EoF)
            {
                IOS.Clear();
                IOS.Append(oRst.Fields.Item("CallId").Value.ToString().Trim());
                IOS.Append("|");
                IOS.Append(oRst.Fields.Item("ItemCode").Value.ToString().Trim());
                IOS.Append("|");
                IOS.Append(oRst.Fields.Item("Quantity").Value.ToString().Trim());
                IOS.Append("|");
                IOS.Append(oRst.Fields.Item("U_Prateleira").Value.ToString().Trim());
                IOS.Append("|");
                IOS.Append(oRst.Fields.Item("WhsCode").Value.ToString().Trim());
                IOS.AppendLine(""); //pula linha
                Tecnico = oRst.Fields.Item("Technician").Value.ToString().Trim();

                string Caminho = string.Format("{0}\\{1}", oForm.DataSources.UserDataSources.Item("Caminho").Value.ToString().Trim(),Tecnico);

                //Verifica se a pasta existe, caso não exista deve ser criada
                if (!System.IO.Directory.Exists(Caminho))
                {
                    System.IO.Directory.CreateDirectory(Caminho);
                }

                System.IO.StreamWriter SW = new System.IO.StreamWriter(string.Format("{0}\\{1}", Caminho, "Itens_OS.txt"),true,
                                                                           Encoding.GetEncoding(1252));
                SW.Write(IOS);
                SW.Close();
                oRst.MoveNext();
            }



           
        }
        /// <summary>
        /// Writes CallId|1|Descrption|WhsCode per row into Procedimentos.txt under the row's
        /// technician folder. The second field is always 1, and an empty recordset writes nothing.
        /// </summary>
        private void GerarArquivoProcedimento(SAPbouiCOM.Form oForm)
        {
            SAPbobsCOM.Recordset oRst;
            StringBuilder PROC = new StringBuilder();

            oRst = new DAL.DALOrdemServico().RetornaProcedimentos(DAL.DALOrdemServico.tp_Os.Trabalho);

            string Tecnico = "";

            while (!oRst.EoF)
            {
                PROC.Clear();
                PROC.Append(oRst.Fields.Item("CallId").Value.ToString().Trim());
                PROC.Append("|");
                PROC.Append("1");
                PROC.Append("|");
                PROC.Append(oRst.Fields.Item("Descrption").Value.ToString().Trim());
                PROC.Append("|");
                PROC.Append(oRst.Fields.Item("WhsCode").Value.ToString().Trim());
               
                PROC.AppendLine(""); //pula linha
                Tecnico = oRst.Fields.Item("Technician").Value.ToString().Trim();

                
  
                string Caminho = string.Format("{0}\\{1}", oForm.DataSources.UserDataSources.Item("Caminho").Value.ToString().Trim(),Tecnico);

                //Verifica se a pasta existe, caso não exista deve ser criada
                if (!System.IO.Directory.Exists(Caminho))
                {
                    System.IO.Directory.CreateDirectory(Caminho);
                }

                System.IO.StreamWriter SW = new System.IO.StreamWriter(string.Format("{0}\\{1}", Caminho, "Procedimentos.txt"), true,
                                                                           Encoding.GetEncoding(1252));
                SW.Write(PROC);
                SW.Close();
                oRst.MoveNext();
            }


          
        }
        /// <summary>
        /// Método para gerar os arquivos de Trabalho
        /// </summary>
        public void GerarArquivosTrabalho(SAPbouiCOM.Form oForm)
        {
            // Null until CreateProgressBar returns; the catch checks for that before stopping the
            // bar.
            SAPbouiCOM.ProgressBar oProgress = null;
            BLLOrdemServico BLLOs = new BLLOrdemServico();
            try
            {
                // Here the progress bar is created before the item update, so the catch can stop
                // it. If its creation itself fails, the catch only shows the message.
                oProgress = B1WizardBase.B1Connections.theAppl.StatusBar.CreateProgressBar("Gerando arquivo de trabalho", 4, true);
                //Atualiza as ordens de serviços que não possuem itens para nula para que não sejam contabilizadas nos arquivos
                BLLOs.AtualizaOSItensServico();

                oProgress.Text = "Gerando arquivo de Ordem de Serviço";
                // First, so that no pending order or a blank source warehouse stops the export
                // before any file is appended.
                GerarArquivoOs(oForm);
                oProgress.Value = oProgress.Value + 1;
                oProgress.Text = "Gerando arquivo de produto";
                GerarArquivoItensOs(oForm);
                oProgress.Value = oProgress.Value + 1;
                oProgress.Text = "Gerando arquivo de depósitos";
                GerarArquivoProcedimento(oForm);
                oProgress.Value = oProgress.Value + 1;
                oProgress.Text = "Criando atividades";
                // Reached only when all three writers finish; a throw in a later writer leaves the
                // earlier files appended and skips this update.
                BLLOs.AtualizaOS(DAL.DALOrdemServico.tp_Os.Trabalho);
                oProgress.Value = oProgress.Value + 1;
                oProgress.Stop();
                B1WizardBase.B1Connections.theAppl.StatusBar.SetText("3 Arquivos gerados", SAPbouiCOM.BoMessageTime.bmt_Medium,
                                 SAPbouiCOM.BoStatusBarMessageType.smt_Success);
            }
            catch (Exception E)
            {
                if (oProgress != null)
                    oProgress.Stop();
                // Errors end as a message box and are not rethrown to the caller.
                B1WizardBase.B1Connections.theAppl.MessageBox(E.Message, 1, "OK", "", "");

            }
           
        }
    }
}
