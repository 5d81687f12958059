/*
 * Builds the separation export as three pipe-delimited text files: Ordem_Servico.txt, Itens_OS.txt
 * and Procedimentos.txt. They are written in code page 1252 and appended to rather than
 * overwritten, one line per recordset row. GerarArquivosSeparacao runs the order, item and
 * procedure writers in that order, then calls AtualizaOS for the Separacao type. Each writer picks
 * a subfolder for every row under the Caminho path held in the form's user data source, so one run
 * can spread lines over several folders. A missing folder is created first.
 */
#region Using

using System;
using System.Text;
using System.Windows.Forms;

#endregion

namespace IntegracaoSync.BLL
{
    /// <summary>
    /// Holds no state; each writer runs its own query and opens the target file once per row.
    /// </summary>
    internal class BLLArquivoSeparacoes
    {
        /// <summary>
        /// Writes one order line per pending separation order. For example, CallId 57, CardName
        /// Loja Centro, WhsCode 01, a blank InternalSN, itemCode P-10 and warehouse 02 give 57|Loja
        /// Centro|Separacao|01|P-10|02. An empty recordset throws, and the caller reports it as a
        /// message.
        /// </summary>
        public void GerarArquivoOs(SAPbouiCOM.Form oForm)
        {

            SAPbobsCOM.Recordset oRst;
            int CodTec = 0;
            StringBuilder OS = new StringBuilder();

            oRst = new DAL.DALOrdemServico().RetornaOs(DAL.DALOrdemServico.tp_Os.Separacao);
            
            if (oRst.RecordCount == 0)
            {
                throw new Exception("Não há ordens de serviços pendentes");
            }
            
            string Tecnico = "";

            while (!oRst.EoF)
            {
                OS.Clear();
                // Folder choice per row: the customer's control user wins when it is above zero;
                // otherwise, with several branches, the branch's user when it is above zero;
                // otherwise the company default stays.
                CodTec = new DAL.DALConfiguracaoAutomacao().RetornaUsuarioControleOHEM();

                // A zero or negative result from the customer lookup falls through to the branch
                // lookup; the company default fetched just above stays otherwise.
                int controleEmpresaOHEM = new DAL.DALConfiguracaoAutomacao().RetornaUsuarioControleOHEMByCustomer(oRst.Fields.Item("customer").Value.ToString().Trim());
                if (controleEmpresaOHEM > 0)
                {
                    CodTec = controleEmpresaOHEM;
                }
                else
                {
                    if (Utils.Funcoes.IsMultiFilial())
                    {
                        int controleFilialOHEM = new DAL.DALConfiguracaoAutomacao().RetornaUsuarioControleOHEMByFilial(oRst.Fields.Item("U_SBZ_BPLId").Value.ToString().Trim());
                        if (controleFilialOHEM > 0)
                            CodTec = controleFilialOHEM;
                    }
                }

                // With Caminho C:\Export, a company default of 5, a customer result of 0 and a
                // branch result of 8 on a multi-branch database, the folder is C:\Export\8.
                string Caminho = string.Format("{0}\\{1}", oForm.DataSources.UserDataSources.Item("Caminho").Value.ToString().Trim(),CodTec);
                //Verifica se a pasta existe, caso não exista deve ser criada
                if (!System.IO.Directory.Exists(Caminho))
                {
                    // CreateDirectory also creates any missing parent folders, so a base path that
                    // does not exist yet is created here as well.
                    System.IO.Directory.CreateDirectory(Caminho);
                }

                OS.Append(oRst.Fields.Item("CallId").Value.ToString().Trim());
                OS.Append("|");
                OS.Append(oRst.Fields.Item("CardName").Value.ToString().Trim());
                OS.Append("|");
                OS.Append("Separacao");
                OS.Append("|");
                OS.Append(oRst.Fields.Item("WhsCode").Value.ToString().Trim());
                OS.Append("|");
                // The serial number is preferred; the item code fills this field only when
                // InternalSN is blank after trimming.
                if (string.IsNullOrEmpty(oRst.Fields.Item("InternalSN").Value.ToString().Trim()))
                    OS.Append(oRst.Fields.Item("itemCode").Value.ToString().Trim());
                else
                    OS.Append(oRst.Fields.Item("InternalSN").Value.ToString().Trim());

                var dalConfAut = new DAL.DALConfiguracaoAutomacao();
                var deposito = new DAL.DALDepositos();
                OS.Append("|");
                SAPbobsCOM.Recordset oRecCfgAut = dalConfAut.RetornaDados();
                // A blank company source warehouse aborts the whole export, even when a customer
                // or branch warehouse would later replace it. It stops on the first row, before any
                // file of the export is written.
                if (oRecCfgAut.Fields.Item("U_DepOri").Value.ToString().Trim() == "")
                {
                    throw new Exception("Depósito de origem não definido");
                }
                // The company warehouse is the fallback. A non-blank customer warehouse replaces
                // it, and only when there is none is the branch warehouse tried, and only on a
                // multi-branch database.
                string depos = oRecCfgAut.Fields.Item("U_DepOri").Value.ToString().Trim();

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
                // Append mode keeps lines from earlier runs, and the new line follows them. The
                // file is reopened and closed for each row because consecutive rows can target
                // different folders.
                System.IO.StreamWriter SW = new System.IO.StreamWriter(string.Format("{0}\\{1}", Caminho, "Ordem_Servico.txt"), true,
                                                                           Encoding.GetEncoding(1252));
                SW.Write(OS);
                SW.Close();
                oRst.MoveNext();
            }
        }
        /// <summary>
        /// Writes one item line per row as CallId|ItemCode|Quantity|U_Prateleira|WhsCode into
        /// Itens_OS.txt, using the same folder choice as the order file. Unlike the order writer it
        /// does not check for an empty recordset: with no rows the loop is skipped and no folder or
        /// file is touched.
        /// </summary>
        public void GerarArquivoItensOs(SAPbouiCOM.Form oForm)
        {
            SAPbobsCOM.Recordset oRst;
            StringBuilder IOS = new StringBuilder();

            oRst = new DAL.DALOrdemServico().RetornaItensOs(DAL.DALOrdemServico.tp_Os.Separacao);

            int CodTec = 0;
            string Tecnico = "";

            while (!oRst.EoF)
            {
                IOS.Clear();
                CodTec = new DAL.DALConfiguracaoAutomacao().RetornaUsuarioControleOHEM();

                int controleEmpresaOHEM = new DAL.DALConfiguracaoAutomacao().RetornaUsuarioControleOHEMByCustomer(oRst.Fields.Item("customer").Value.ToString().Trim());
                if(controleEmpresaOHEM > 0)
                {
                    CodTec = controleEmpresaOHEM;
                }
                else
                {
                    if (Utils.Funcoes.IsMultiFilial())
                    {                        
                        int controleFilialOHEM = new DAL.DALConfiguracaoAutomacao().RetornaUsuarioControleOHEMByFilial(oRst.Fields.Item("U_SBZ_BPLId").Value.ToString().Trim());
                        if (controleFilialOHEM > 0)
                            CodTec = controleFilialOHEM;
                    }
                }

                string Caminho = string.Format("{0}\\{1}", oForm.DataSources.UserDataSources.Item("Caminho").Value.ToString().Trim(),CodTec);
                //Verifica se a pasta existe, caso não exista deve ser criada
                if (!System.IO.Directory.Exists(Caminho))
                {
                    System.IO.Directory.CreateDirectory(Caminho);
                }

                // Unlike the order line, the item line has no serial-number choice and no
                // warehouse override: the WhsCode of the row is written as it comes.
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
                System.IO.StreamWriter SW = new System.IO.StreamWriter(string.Format("{0}\\{1}", Caminho, "Itens_OS.txt"), true,
                                                                           Encoding.GetEncoding(1252));
                SW.Write(IOS);
                SW.Close();
                oRst.MoveNext();
            }
        }
        /// <summary>
        /// Writes one procedure line per row as CallId|1|Descrption|WhsCode into Procedimentos.txt,
        /// with the same folder choice as the other writers. The second field is always the literal
        /// 1, and an empty recordset writes nothing.
        /// </summary>
        public void GerarArquivoProcedimento(SAPbouiCOM.Form oForm)
        {
            SAPbobsCOM.Recordset oRst;
            StringBuilder PROC = new StringBuilder();

            oRst = new DAL.DALOrdemServico().RetornaProcedimentos(DAL.DALOrdemServico.tp_Os.Separacao);

            int CodTec = 0;
            string Tecnico = "";

            while (!oRst.EoF)
            {
                PROC.Clear();
                CodTec = new DAL.DALConfiguracaoAutomacao().RetornaUsuarioControleOHEM();
                
                int controleEmpresaOHEM = new DAL.DALConfiguracaoAutomacao().RetornaUsuarioControleOHEMByCustomer(oRst.Fields.Item("customer").Value.ToString().Trim());
                if (controleEmpresaOHEM > 0)
                {
                    CodTec = controleEmpresaOHEM;
                }
                else
                {
                    if (Utils.Funcoes.IsMultiFilial())
                    {                        
                        int controleFilialOHEM = new DAL.DALConfiguracaoAutomacao().RetornaUsuarioControleOHEMByFilial(oRst.Fields.Item("U_SBZ_BPLId").Value.ToString().Trim());
                        if (controleFilialOHEM > 0)
                            CodTec = controleFilialOHEM;
                    }
                }

                string Caminho = string.Format("{0}\\{1}", oForm.DataSources.UserDataSources.Item("Caminho").Value.ToString().Trim(),CodTec);
                //Verifica se a pasta existe, caso não exista deve ser criada
                if (!System.IO.Directory.Exists(Caminho))
                {
                    System.IO.Directory.CreateDirectory(Caminho);
                }

                PROC.Append(oRst.Fields.Item("CallId").Value.ToString().Trim());
                PROC.Append("|");
                PROC.Append("1");
                PROC.Append("|");
                PROC.Append(oRst.Fields.Item("Descrption").Value.ToString().Trim());
                PROC.Append("|");
                PROC.Append(oRst.Fields.Item("WhsCode").Value.ToString().Trim());
                PROC.AppendLine(""); //pula linha
                Tecnico = oRst.Fields.Item("Technician").Value.ToString().Trim();

                System.IO.StreamWriter SW = new System.IO.StreamWriter(string.Format("{0}\\{1}", Caminho, "Procedimentos.txt"), true,
                                                                           Encoding.GetEncoding(1252));
                SW.Write(PROC);
                SW.Close();
                oRst.MoveNext();
            }
        }
        /// <summary>
        /// Método para gerar os arquivos de separação
        /// </summary>
        public void GerarArquivosSeparacao(SAPbouiCOM.Form oForm)
        {
            // Stays null until CreateProgressBar succeeds; the catch copes with that through its
            // own inner try.
            SAPbouiCOM.ProgressBar oProgress = null;
            BLLOrdemServico BLLOs = new BLLOrdemServico();
            try
            {
                //Atualiza as ordens de serviços que não possuem itens para nula para que não sejam contabilizadas nos arquivos
                BLLOs.AtualizaOSItensServico();

                // The bar has four steps, one for each file and one for the closing AtualizaOS
                // call, each adding one to Value. It is created after AtualizaOSItensServico, so a
                // failure there leaves oProgress null.
                oProgress = B1WizardBase.B1Connections.theAppl.StatusBar.CreateProgressBar("Gerando arquivo de separação", 4, true);
                oProgress.Text = "Gerando arquivo de Ordem de Serviço";
                // The order file comes first: when no order is pending or the source warehouse is
                // blank it throws before any file is appended.
                GerarArquivoOs(oForm);
                oProgress.Value = oProgress.Value + 1;
                oProgress.Text = "Gerando arquivo de produto";
                GerarArquivoItensOs(oForm);
                oProgress.Value = oProgress.Value + 1;
                oProgress.Text = "Gerando arquivo de depósitos";
                GerarArquivoProcedimento(oForm);
                oProgress.Value = oProgress.Value + 1;
                oProgress.Text = "Criando atividades";
                // Runs only after all three files are appended. If any writer throws, the lines
                // already appended stay in their files and this call is not reached.
                BLLOs.AtualizaOS(DAL.DALOrdemServico.tp_Os.Separacao);
                oProgress.Value = oProgress.Value + 1;
                oProgress.Stop();
                // The count in the message is fixed text; it is shown even when the item or
                // procedure file received no lines.
                B1WizardBase.B1Connections.theAppl.StatusBar.SetText("3 Arquivos gerados", SAPbouiCOM.BoMessageTime.bmt_Medium,
                                 SAPbouiCOM.BoStatusBarMessageType.smt_Success);
            }
            catch (Exception E)
            {
                // Calling Stop on a null oProgress throws NullReferenceException, which the empty
                // catch swallows, so the error message is still shown.
                try
                {
                    oProgress.Stop();
                }
                catch { }
                // Every failure, including the empty-order and missing-warehouse cases, ends here
                // as a message box; nothing is rethrown to the caller.
                B1WizardBase.B1Connections.theAppl.MessageBox(E.Message, 1, "OK", "", "");
            }
        }
    }
}
