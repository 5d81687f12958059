/*
 * Exports data from the SAP Business One company into seven pipe-delimited text files in the
 * folder held in the form's "Caminho" user data source. GerarArquivoConfiguracoes is the only
 * public entry point: it calls the seven private writers in a fixed order and advances a
 * seven-step status-bar progress bar after each one. Each writer gets a recordset from a DAL class
 * and walks it with EoF/MoveNext, appending one trimmed, pipe-separated line per row to a
 * StringBuilder. It then writes the whole buffer in a single Write call, overwriting the target
 * file. The writers share no state except the form passed to them.
 */
namespace IntegracaoSync.BLL
{
    using System;
    using System.IO;
    using System.Text;
    using global::IntegracaoSync.DAL;
    using SAPbobsCOM;
    using SAPbouiCOM;
    using System.Runtime.InteropServices;

    class BLLArquivoConfiguracoes
    {
        /// <summary>
        /// Writes Configuracoes.txt with the single line returned by RetornaHorimetro rather than a
        /// recordset; AppendLine means the file always ends with a line break.
        /// </summary>
        private void GerarArquivoSaidaConfiguracoes(Form oForm)
        {
            StringBuilder Dados = new StringBuilder();
            Dados.AppendLine(new DALConfiguracaoAutomacao().RetornaHorimetro());

            // The path is the trimmed "Caminho" value joined by a backslash, so "C:\Dados "
            // becomes "C:\Dados\Configuracoes.txt". Append false replaces any existing file, and
            // code page 1252 writes accented text as single bytes.
            StreamWriter Arquivo = new StreamWriter(string.Format("{0}\\{1}",
                oForm.DataSources.UserDataSources.Item("Caminho").Value.ToString().Trim(), "Configuracoes.txt"), false, Encoding.GetEncoding(1252));

            Arquivo.Write(Dados);
            Arquivo.Close();
        }

        /// <summary>
        /// Writes Produto.txt with five fields per item in this order: item code, name, barcode, a
        /// user field, and Tipo.
        /// </summary>
        private void GerarArquivoProduto(Form oForm)
        {
            Recordset oRs;
            StringBuilder Dados = new StringBuilder();
            oRs = new DALItens().RetornaItens();
            // The whole recordset is buffered in memory before the file is opened, so an empty
            // result still produces an empty file that replaces the previous one.
            while (!oRs.EoF)
            {
                Dados.AppendLine(string.Format("{0}|{1}|{2}|{3}|{4}",
                    oRs.Fields.Item("ItemCode").Value.ToString().Trim(),
                    oRs.Fields.Item("ItemName").Value.ToString().Trim(),
                    oRs.Fields.Item("CodeBars").Value.ToString().Trim(),
                    oRs.Fields.Item("U_SOLVITIX_QtdDig").Value.ToString().Trim(),
                    oRs.Fields.Item("Tipo").Value.ToString().Trim()));

                // Without MoveNext the loop would never reach EoF.
                oRs.MoveNext();
            }

            StreamWriter Arquivo = new StreamWriter(string.Format("{0}\\{1}",
                oForm.DataSources.UserDataSources.Item("Caminho").Value.ToString().Trim(), "Produto.txt"), false, Encoding.GetEncoding(1252));

            Arquivo.Write(Dados);
            Arquivo.Close();
        }
        /// <summary>
        /// Writes Estoque.txt with one line per row of RetornaItensSaldo: item code, warehouse code
        /// and on-hand quantity, so an item in two warehouses appears on two lines.
        /// </summary>
        private void GerarArquivoSaldo(Form oForm)
        {
            Recordset oRs;
            StringBuilder Dados = new StringBuilder();
            oRs = new DALItens().RetornaItensSaldo();
            while (!oRs.EoF)
            {
                Dados.AppendLine(string.Format("{0}|{1}|{2}",
                    oRs.Fields.Item("ItemCode").Value.ToString().Trim(),
                    oRs.Fields.Item("WhsCode").Value.ToString().Trim(),
                    oRs.Fields.Item("OnHand").Value.ToString().Trim()));

                oRs.MoveNext();
            }

            StreamWriter Arquivo = new StreamWriter(string.Format("{0}\\{1}",
                oForm.DataSources.UserDataSources.Item("Caminho").Value.ToString().Trim(), "Estoque.txt"), false, Encoding.GetEncoding(1252));

            Arquivo.Write(Dados);
            Arquivo.Close();
        }

        /// <summary>
        /// Writes Deposito.txt as warehouse code and name pairs.
        /// </summary>
        private void GerarArquivoDeposito(Form oForm)
        {
            Recordset oRs;
            StringBuilder Dados = new StringBuilder();
            oRs = new DALDepositos().RetornaDepositos();
            while (!oRs.EoF)
            {
                Dados.AppendLine(string.Format("{0}|{1}",
                    oRs.Fields.Item("WhsCode").Value.ToString().Trim(), oRs.Fields.Item("WhsName").Value.ToString().Trim()));
                oRs.MoveNext();
            }

            StreamWriter Arquivo = new StreamWriter(string.Format("{0}\\{1}",
                oForm.DataSources.UserDataSources.Item("Caminho").Value.ToString().Trim(), "Deposito.txt"), false, Encoding.GetEncoding(1252));

            Arquivo.Write(Dados);
            Arquivo.Close();
        }

        /// <summary>
        /// Writes Usuarios.txt from RetornaOperadores on the warehouse DAL; unlike the other
        /// writers, it builds each line piece by piece instead of with string.Format.
        /// </summary>
        private void GerarArquivoOperadores(Form oForm)
        {
            Recordset oRs;
            StringBuilder Dados = new StringBuilder();
            oRs = new DALDepositos().RetornaOperadores();
            while (!oRs.EoF)
            {
                Dados.Append(oRs.Fields.Item("WhsCode").Value.ToString().Trim());
                Dados.Append("|");
                Dados.Append(oRs.Fields.Item("U_SOLVITIX_TecRes").Value.ToString().Trim());
                Dados.Append("|");
                // First and last names are joined by a space into one column, so each line has six
                // fields: warehouse, TecRes field, full name, ColLog field, ColSen field and
                // email. An empty last name leaves a trailing space in that column.
                Dados.Append(oRs.Fields.Item("FirstName").Value.ToString().Trim());
                Dados.Append(" ");
                Dados.Append(oRs.Fields.Item("LastName").Value.ToString().Trim());
                Dados.Append("|");
                Dados.Append(oRs.Fields.Item("U_SOLVITIX_ColLog").Value.ToString().Trim());
                Dados.Append("|");
                Dados.Append(oRs.Fields.Item("U_SOLVITIX_ColSen").Value.ToString().Trim());
                Dados.Append("|");
                Dados.Append(oRs.Fields.Item("Email").Value.ToString().Trim());
                // AppendLine("") closes the row, because none of the preceding Append calls adds a
                // line break.
                Dados.AppendLine("");

                oRs.MoveNext();
            }

            StreamWriter Arquivo = new StreamWriter(string.Format("{0}\\{1}",
                oForm.DataSources.UserDataSources.Item("Caminho").Value.ToString().Trim(), "Usuarios.txt"), false, Encoding.GetEncoding(1252));

            Arquivo.Write(Dados);
            Arquivo.Close();
        }

        /// <summary>
        /// Writes Tipo_OS.txt as problem type id and description pairs.
        /// </summary>
        private void GerarArquivoTipoOs(Form oForm)
        {
            Recordset oRs;
            StringBuilder Dados = new StringBuilder();
            oRs = new DALOrdemServico().RetornaTiposOs();
            while (!oRs.EoF)
            {
                Dados.AppendLine(string.Format("{0}|{1}",
                                        oRs.Fields.Item("prblmTypID").Value.ToString().Trim(),
                                        oRs.Fields.Item("Descriptio").Value.ToString().Trim()
                                        ));
                oRs.MoveNext();
            }
            StreamWriter Arquivo = new StreamWriter(string.Format("{0}\\{1}",
                oForm.DataSources.UserDataSources.Item("Caminho").Value.ToString().Trim(), "Tipo_OS.txt"), false, Encoding.GetEncoding(1252));

            Arquivo.Write(Dados);
            Arquivo.Close();
        }

        /// <summary>
        /// Writes Tecnicos.txt with six fields per row: mechanic code and name, technician code and
        /// name, then the Senha and SenhaMecanico columns.
        /// </summary>
        private void GerarArquivoMecanicos(Form oForm)
        {
            Recordset oRs;
            StringBuilder Dados = new StringBuilder();
            oRs = new DALOrdemServico().RetornaMecanicos();
            while (!oRs.EoF)
            {
                Dados.AppendLine(string.Format("{0}|{1}|{2}|{3}|{4}|{5}",
                                        oRs.Fields.Item("CodMec").Value.ToString().Trim(),
                                        oRs.Fields.Item("NomeMecanico").Value.ToString().Trim(),
                                        oRs.Fields.Item("CodTec").Value.ToString().Trim(),
                                        oRs.Fields.Item("NomeTecnico").Value.ToString().Trim(),
                                        oRs.Fields.Item("Senha").Value.ToString().Trim(),
                                        oRs.Fields.Item("SenhaMecanico").Value.ToString().Trim()
                                        ));
                oRs.MoveNext();
            }
            StreamWriter Arquivo = new StreamWriter(string.Format("{0}\\{1}",
                oForm.DataSources.UserDataSources.Item("Caminho").Value.ToString().Trim(), "Tecnicos.txt"), false, Encoding.GetEncoding(1252));

            Arquivo.Write(Dados);
            Arquivo.Close();
        }

        /// <summary>
        /// Called with the form that holds "Caminho". The path is not checked here, so a missing
        /// folder surfaces as an exception from the first StreamWriter and lands in the catch
        /// below.
        /// </summary>
        public void GerarArquivoConfiguracoes(Form oForm)
        {
            ProgressBar oProgressBar = null;
            try
            {
                // The maximum of 7 matches the seven writers below, and each step adds 1, so the
                // bar reaches 7 just before Stop.
                oProgressBar = B1WizardBase.B1Connections.theAppl.StatusBar.CreateProgressBar("Gerando arquivo de configurações básicas", 7, true);
                ///Configurações básicas
                GerarArquivoSaidaConfiguracoes(oForm);
                oProgressBar.Value += 1;
                // Each Text assignment names the file about to be written, not the one just
                // finished.
                oProgressBar.Text = "Gerando arquivo de produto";
                GerarArquivoProduto(oForm);
                oProgressBar.Value += 1;
                oProgressBar.Text = "Gerando arquivo de depósitos";
                GerarArquivoDeposito(oForm);
                oProgressBar.Value += 1;
                oProgressBar.Text = "Gerando arquivo de operadores";
                GerarArquivoOperadores(oForm);
                oProgressBar.Value += 1;
                oProgressBar.Text = "Gerando arquivo de tipos de os";
                GerarArquivoTipoOs(oForm);
                oProgressBar.Value += 1;
                oProgressBar.Text = "Gerando arquivo de itens com saldo";
                // The order is fixed but no file depends on another, so Estoque.txt being sixth
                // only affects the progress text.
                GerarArquivoSaldo(oForm);
                oProgressBar.Value += 1;
                oProgressBar.Text = "Gerando arquivo de Mecânicos";
                GerarArquivoMecanicos(oForm);
                oProgressBar.Value += 1;
                oProgressBar.Stop();
                // The success message hard-codes the count 7, so adding or removing a writer means
                // changing this text along with the progress bar maximum.
                B1WizardBase.B1Connections.theAppl.StatusBar.SetText("7 Arquivos gerados", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
            }
            catch (Exception ex)
            {
                // Any failure stops the bar early and shows the exception message. Files written
                // before the failure stay on disk, so the folder can hold a mix of new and
                // previous files.
                if (oProgressBar != null)
                {
                    // oProgressBar is null here only if CreateProgressBar itself threw.
                    oProgressBar.Stop();
                }
                B1WizardBase.B1Connections.theAppl.MessageBox(ex.Message, 1, "OK", "", "");
            }
        }
    }
}
