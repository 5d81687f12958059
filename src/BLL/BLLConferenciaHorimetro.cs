/*
 * Reconciles hour-meter readings from a pipe-delimited HORIMETRO.txt with the HORIMETRO user
 * table, using the SAP Business One UI and DI APIs. LerArquivoHorimetro loads one row per file
 * line into the ConfHor data table shown in the mtxHor matrix. Processar then writes the rows
 * marked Y to the table inside one DI transaction, rewrites the file without the lines it applied,
 * and may archive the file into a timestamped folder. AtualizarHorimetro does the same table
 * update for the first row of another data table, outside a transaction. Every query embeds its
 * values through EscaparSql.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using SAPbouiCOM;
using System.IO;
using System.Runtime.InteropServices;
using B1WizardBase;
using System.Windows.Forms;

namespace IntegracaoSync.BLL
{
    class BLLConferenciaHorimetro
    {
        /// <summary>
        /// Runs three passes over the ConfHor rows. The first updates the table for each Y row and
        /// aborts the whole run on a repeated date or an unreadable reading. The second rewrites
        /// HORIMETRO.txt without the lines that were applied. The third decides whether the file is
        /// archived. Any exception rolls back every table update made in the run and is shown in a
        /// message box.
        /// </summary>
        public void Processar(SAPbouiCOM.Form oForm)
        {
            SAPbobsCOM.UserTable oUserTable;
            SAPbobsCOM.Recordset oRecordset = (SAPbobsCOM.Recordset)B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            SAPbouiCOM.DataTable dtConf = oForm.DataSources.DataTables.Item("ConfHor");            
            DAL.DALItens DALItens                     = new DAL.DALItens();           
            Matrix matrix = (Matrix)oForm.Items.Item("mtxHor").Specific;
            // Copies the matrix edits, such as the Y marks in colAtu, into the ConfHor data table
            // so that the loops below read what the user sees.
            matrix.FlushToDataSource();

            SAPbouiCOM.ProgressBar oProgressBar = null;
            int horatu;
            int hora;
            int Manuthorimetro;
            int amult;
            double resul;
            string Mac = "", MacDt = "", MacHr = "";
            // The transaction is started before the try block, so the catch block can roll back
            // updates from earlier rows when a later row throws.
            B1Connections.diCompany.StartTransaction(); 
            try
            {
                // The bar's maximum is the row count, and it advances once per row in the first
                // pass only.
                oProgressBar = B1Connections.theAppl.StatusBar.CreateProgressBar("Atualizando horímetro", dtConf.Rows.Count, true);

                for (int i = 0; i < dtConf.Rows.Count; i++)
                {
                    oProgressBar.Value = oProgressBar.Value + 1;
                    if (dtConf.Columns.Item("colAtu").Cells.Item(i).Value.ToString().Trim() == "Y")
                    {
                        Mac = dtConf.Columns.Item("colMaq").Cells.Item(i).Value.ToString().Trim();                        
                        oUserTable = B1Connections.diCompany.UserTables.Item("HORIMETRO");
                        //Procura a máquina na tabela customizada
                        oRecordset.DoQuery(String.Format("SELECT * FROM [@HORIMETRO] WHERE U_Emp = '{0}'", EscaparSql(DALItens.RetornaCodigoItem(Mac))));
                        if (!oRecordset.EoF)
                        {
                            //Caso exita, atualiza o horímetro desta máquina
                            if (oUserTable.GetByKey(oRecordset.Fields.Item("Code").Value.ToString().Trim()))
                            {
                                DateTime dataGravada = DateTime.Parse(oUserTable.UserFields.Fields.Item("U_Data").Value.ToString());
                                string dGravada = dataGravada.ToShortDateString();                                
                                DateTime dataLeitura = DateTime.Parse(dtConf.Columns.Item("colDt").Cells.Item(i).Value.ToString().Trim());

                                // Dates are compared as short date strings in the current culture,
                                // so only the day matters, not the time.
                                if (dGravada == dataLeitura.ToShortDateString())
                                {
                                    // Throwing here ends the whole run, and the catch block rolls
                                    // back the updates already made for earlier rows.
                                    throw new Exception(String.Format("Maquina {0} já foi atualizada", Mac));
                                }
                                try
                                {
                                    // A missing or non-integer value in either column makes
                                    // int.Parse fail, and the failure is reported as a reading
                                    // that was not entered.
                                    hora = int.Parse(dtConf.Columns.Item("colHrApon").Cells.Item(i).Value.ToString().Trim());
                                    horatu = int.Parse(dtConf.Columns.Item("colHrAnt").Cells.Item(i).Value.ToString().Trim());
                                }
                                catch
                                {                                   
                                    throw new Exception("Valor do horímetro não apontado");
                                }

                                
                                // Works out the next multiple of 250 above the reading. Below 250,
                                // integer division gives 0, so amult is 1. For example, hora 100
                                // gives Manuthorimetro 250 - 100 = 150. Otherwise the quotient is
                                // rounded up: 600 gives 2.4, ceiling 3, so 750 - 600 = 150, while
                                // 500 gives exactly 2.0 and therefore 0.
                                if (hora / 250 == 0)
                                {
                                    amult = ((hora / 250) + 1);
                                }
                                else
                                {
                                    resul = Convert.ToDouble(hora) / 250;
                                    amult = Convert.ToInt32(Math.Ceiling(resul));
                                }

                                Manuthorimetro = amult * 250;
                                Manuthorimetro -= hora;                             
                            
                                // U_Hor takes the new reading and U_Horim the hours left until the
                                // next multiple of 250.
                                oUserTable.UserFields.Fields.Item("U_Hor").Value = hora.ToString().Trim();
                                oUserTable.UserFields.Fields.Item("U_Horim").Value = Manuthorimetro.ToString().Trim();

                                SAPbobsCOM.Field oField = oUserTable.UserFields.Fields.Item("U_Data");
                                dataLeitura = DateTime.Parse(dtConf.Columns.Item("colDt").Cells.Item(i).Value.ToString().Trim());
                                // The reading date is stored in fixed dd/MM/yyyy text, whatever
                                // the culture.
                                oField.Value = dataLeitura.ToString("dd/MM/yyyy");

                                oUserTable.Update();
                            }
                        }
                    }
                }
                bool aux;
                DAL.DALConfiguracaoAutomacao DALConfiguracaoAutomacao = new DAL.DALConfiguracaoAutomacao();
                string strPath = DALConfiguracaoAutomacao.RetornaDiretorioRetorno();
                StringBuilder arquivoSalvar = new StringBuilder();
                // Read as Windows-1252, as LerArquivoHorimetro reads it.
                string[] arquivoConfere = System.IO.File.ReadAllLines(strPath + "\\HORIMETRO.txt", Encoding.GetEncoding(1252));
                string linhaGe = "";
                // maqHora and Linha are parallel lists. maqHora holds the key (machine + date as
                // yyyyMMdd + hour) of each Y row, and Linha holds that row's grid index.
                List<string> maqHora = new List<string>();
                List<int> Linha = new List<int>();
                int indiceEncontrado, contador;
                for (int i = 0; i < dtConf.Rows.Count; i++)
                {
                    if (dtConf.Columns.Item("colAtu").Cells.Item(i).Value.ToString().Trim() == "Y")
                    {
                        Mac = dtConf.Columns.Item("colMaq").Cells.Item(i).Value.ToString().Trim();
                        DateTime dataLeitura = DateTime.Parse(dtConf.Columns.Item("colDt").Cells.Item(i).Value.ToString().Trim());
                        MacDt = dataLeitura.ToString("yyyyMMdd");
                        MacHr = dtConf.Columns.Item("colHr").Cells.Item(i).Value.ToString().Trim();
                        maqHora.Add(Mac + MacDt + MacHr);
                        Linha.Add(i);
                    }
                }
                // A file line is dropped only when its fields 0, 2 and 3 match a Y row's key and
                // the stored U_Data, read again inside the same transaction, shows the same short
                // date as that row's reading. Every other line is kept unchanged.
                foreach (string line in arquivoConfere)
                {
                    string[] mac = line.Split('|');
                    // A blank or short line gets empty fields, so it matches no row and is kept.
                    Array.Resize(ref mac, Math.Max(mac.Length, 4));
                    contador = -1;
                    aux = false;
                    // Mac is reset so that a line with no matching row cannot compare equal to the
                    // key left by the previous line.
                    Mac = "";

                    // IndexOf returns the first match, so duplicate keys all map to the first Y
                    // row with that key.
                    indiceEncontrado = maqHora.IndexOf(mac[0] + mac[2] + mac[3]);
                    if (indiceEncontrado >= 0)
                    {
                        contador = Linha[indiceEncontrado];
                    }

                    if (contador >= 0)
                    {
                        Mac = dtConf.Columns.Item("colMaq").Cells.Item(contador).Value.ToString().Trim();
                        DateTime dataLeitura = DateTime.Parse(dtConf.Columns.Item("colDt").Cells.Item(contador).Value.ToString().Trim());
                        MacDt = dataLeitura.ToString("yyyyMMdd");
                        MacHr = dtConf.Columns.Item("colHr").Cells.Item(contador).Value.ToString().Trim();
                        oUserTable = B1Connections.diCompany.UserTables.Item("HORIMETRO");
                        //Procura a máquina na tabela customizada
                        oRecordset.DoQuery(String.Format("SELECT * FROM [@HORIMETRO] WHERE U_Emp = '{0}'", EscaparSql(DALItens.RetornaCodigoItem(Mac))));
                        if (!oRecordset.EoF)
                        {
                            //Caso exita, atualiza o horímetro desta máquina
                            if (oUserTable.GetByKey(oRecordset.Fields.Item("Code").Value.ToString().Trim()))
                            {
                                DateTime dataGravada = DateTime.Parse(oUserTable.UserFields.Fields.Item("U_Data").Value.ToString());
                                string dGravada = dataGravada.ToShortDateString();                                
                                dataLeitura = DateTime.Parse(dtConf.Columns.Item("colDt").Cells.Item(contador).Value.ToString().Trim());
                                
                                if (dGravada == dataLeitura.ToShortDateString())
                                {
                                    aux = true;
                                }
                            }
                        }

                    }
                    // The non-short-circuit | evaluates both sides, and a line is kept if its key
                    // differs or if the date check did not pass.
                    if ((mac[0] + mac[2] + mac[3] != (Mac + MacDt + MacHr)) | aux == false)
                    {
                        // AppendLine ends every kept line, including the last one, with
                        // Environment.NewLine.
                        arquivoSalvar.AppendLine(line);
                    }
                    else
                    {
                        linhaGe = line;
                    }
                }                

                string novo = arquivoSalvar.ToString();
                // aux is reused as the archive flag. It stays true only while every row, checked
                // or not, whose machine has a table record has a stored date equal to its reading
                // date.
                aux = true;
                for (int i = 0; i < dtConf.Rows.Count; i++)
                {
                    Mac = dtConf.Columns.Item("colMaq").Cells.Item(i).Value.ToString().Trim();
                    oUserTable = B1Connections.diCompany.UserTables.Item("HORIMETRO");
                    //Procura a máquina na tabela customizada
                    oRecordset.DoQuery(String.Format("SELECT * FROM [@HORIMETRO] WHERE U_Emp = '{0}'", EscaparSql(DALItens.RetornaCodigoItem(Mac))));
                    // Rows whose machine has no table record do not affect the archive decision.
                    if (!oRecordset.EoF)
                    {
                        //Caso exita, atualiza o horímetro desta máquina
                        if (oUserTable.GetByKey(oRecordset.Fields.Item("Code").Value.ToString().Trim()))
                        {
                            DateTime dataGravada = DateTime.Parse(oUserTable.UserFields.Fields.Item("U_Data").Value.ToString());
                            string dGravada = dataGravada.ToShortDateString();
                            DateTime dataLeitura = DateTime.Parse(dtConf.Columns.Item("colDt").Cells.Item(i).Value.ToString().Trim());
                            string dLeitura = dataLeitura.ToShortDateString();
                            if (dLeitura == dGravada)
                            {
                            }
                            else
                            {
                                aux = false;
                                // The first date mismatch ends the check, and the file stays in
                                // place.
                                break;
                            }
                        }
                    }

                }
                // Opening the writer truncates HORIMETRO.txt, so it is opened only after every check
                // above, and every line to keep is rewritten from arquivoConfere, in Windows-1252.
                StreamWriter writer = new StreamWriter(strPath + "\\HORIMETRO.txt", false, Encoding.GetEncoding(1252));
                writer.Write(novo);
                writer.Close();
                oProgressBar.Stop();
                oProgressBar = null;

                // When the archive flag is false, the rewritten file stays in the return directory
                // for a later run.
                if (aux == true)
                {
                    B1Connections.theAppl.StatusBar.SetText("Movendo arquivos", SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);
                    // Archiving also requires a first grid row with a machine code.
                    if (dtConf.Rows.Count > 0 && dtConf.Columns.Item("colMaq").Cells.Item(0).Value.ToString().Trim() != "")
                    {
                        string dir = new DAL.DALConfiguracaoAutomacao().RetornaDiretorioRetorno();                        
                        // The folder name is ddMMyyyy followed by HHmmss. For example 9:05:07 gives
                        // "...090507".
                        string strPathD = Path.Combine(dir, DateTime.Today.Date.ToString("ddMMyyyy").Trim() + DateTime.Now.ToString("HHmmss"));
                        if (!Directory.Exists(strPathD))
                        {
                            Directory.CreateDirectory(strPathD);
                        }
                        
                        // The file is moved rather than copied, so after archiving there is no
                        // HORIMETRO.txt in the return directory.
                        File.Move(Path.Combine(dir, "HORIMETRO.txt"), Path.Combine(strPathD, "HORIMETRO.txt"));
                    }

                }
                //Se realizou todas as alterações dos horímetros, confirma a transação, caso contrário dê um rollback noas alterações
                if (B1Connections.diCompany.InTransaction)
                {
                    B1Connections.diCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
                }

                B1Connections.theAppl.StatusBar.SetText("Arquivo processado", SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Success);
            }
            catch (Exception erro)
            {
                //Se iniciou a transação, cancela todo o processamento
                if (B1Connections.diCompany.InTransaction)
                {
                    B1Connections.diCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                }
                // oProgressBar is still null if the failure happens before CreateProgressBar, and
                // null again once it was stopped.
                if (oProgressBar != null)
                {
                    oProgressBar.Stop();
                }
                B1Connections.theAppl.MessageBox(erro.Message, 1, "OK", "", "");
            }
        }
        /// <summary>
        /// Clears ConfHor and adds a row for each line of HORIMETRO.txt, split on '|' into machine,
        /// reading, date and hour. Each row gets the table's stored U_Hor and the technician of the
        /// machine's active equipment card, and colAtu starts at N. The first error stops reading
        /// and is shown in a message box. The rows added up to that point are kept, including the
        /// row that failed part-way, and the finally block always loads them into the matrix.
        /// </summary>
        public void LerArquivoHorimetro(SAPbouiCOM.Form oForm)
        {
            SAPbouiCOM.DataTable dt = oForm.DataSources.DataTables.Item("ConfHor");
            dt.Rows.Clear();
            StreamReader reader = null;
            SAPbobsCOM.Recordset oRecordset = (SAPbobsCOM.Recordset)B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            try
            {
                DAL.DALConfiguracaoAutomacao DALConfiguracaoAutomacao = new DAL.DALConfiguracaoAutomacao();
                string dir = DALConfiguracaoAutomacao.RetornaDiretorioRetorno(); 
                reader = new StreamReader(String.Format(@"{0}\HORIMETRO.txt", dir), Encoding.GetEncoding(1252));
                string linha;
                string[] linhaArray;
                int contador = 0;
                while ((linha = reader.ReadLine()) != null)
                {
                    contador++;
                    dt.Rows.Add();
                    linhaArray = linha.Split('|');
                    // colLin holds the 1-based line number in the file, counting blank lines too.
                    dt.Columns.Item("colLin").Cells.Item(dt.Rows.Count - 1).Value = contador.ToString();
                    dt.Columns.Item("colAtu").Cells.Item(dt.Rows.Count - 1).Value = "N";
                    dt.Columns.Item("colMaq").Cells.Item(dt.Rows.Count - 1).Value = linhaArray[0].Trim();
                    // This query matches U_Emp against the raw code from the file, while Processar
                    // looks up through DALItens.RetornaCodigoItem.
                    oRecordset.DoQuery(string.Format("SELECT U_Hor FROM [@HORIMETRO] WHERE U_Emp = '{0}'", EscaparSql(linhaArray[0].Trim())));
                    if (!oRecordset.EoF)
                    {
                        dt.Columns.Item("colHrAnt").Cells.Item(dt.Rows.Count - 1).Value = oRecordset.Fields.Item(0).Value.ToString().Trim();
                    }
                    else
                    {
                        // A machine with no table record stops the load at this line.
                        throw new Exception(string.Format("Horimetro para a maquina {0} não encontrado", linhaArray[0].Trim()));
                    }

                    // A line with fewer than four fields, or a reading that is not a number,
                    // throws here or on the next two lines and ends the load.
                    dt.Columns.Item("colHrApon").Cells.Item(dt.Rows.Count - 1).Value = double.Parse(linhaArray[1].Trim());
                    dt.Columns.Item("colDt").Cells.Item(dt.Rows.Count - 1).Value = linhaArray[2].Trim();
                    dt.Columns.Item("colHr").Cells.Item(dt.Rows.Count - 1).Value = linhaArray[3].Trim();

                    //Trazendo Técnico responsável

                    oRecordset.DoQuery("select StreetNo from oitm join oins on oins.itemCode = oitm.ItemCode where codebars = '" + EscaparSql(linhaArray[0].Trim()) + "' and oins.status = 'A'");
                    dt.Columns.Item("colTec").Cells.Item(dt.Rows.Count - 1).Value = oRecordset.Fields.Item(0).Value.ToString().Trim();
                }

            }
            catch (Exception erro)
            {
                B1Connections.theAppl.MessageBox(erro.Message, 1, "OK", "", "");
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }

                // The matrix is refreshed in finally, so it shows the rows loaded even when
                // reading failed.
                SAPbouiCOM.Matrix matrix = (SAPbouiCOM.Matrix)oForm.Items.Item("mtxHor").Specific;
                matrix.LoadFromDataSource();
            }
        }
        /// <summary>
        /// Updates the HORIMETRO record for the machine in the first row of DtHor, using columns
        /// colMaq, colHor and colDtCol. It applies the same same-day refusal and the same
        /// calculation to the next multiple of 250 as Processar. It runs without a transaction, so
        /// the Update call is the only write. Every error is shown in a message box and nothing is
        /// returned.
        /// </summary>
        public void AtualizarHorimetro(SAPbouiCOM.DataTable DtHor)
        {

            SAPbobsCOM.UserTable oUserTable;
            SAPbobsCOM.Recordset oRecordset = (SAPbobsCOM.Recordset)B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            try
            {
                int horatu;
                int hora;
                int Manuthorimetro;
                int amult;
                double resul;
                string Mac;
                // The loop bound is 1, so at most one machine is updated per call, and none when
                // DtHor has no reading.
                for (int i = 0; i < 1 && i < DtHor.Rows.Count; i++)
                {
                    
                    Mac = DtHor.Columns.Item("colMaq").Cells.Item(i).Value.ToString().Trim();
                    oUserTable = B1Connections.diCompany.UserTables.Item("HORIMETRO");
                    //Procura a máquina na tabela customizada
                    oRecordset.DoQuery(String.Format("SELECT * FROM [@HORIMETRO] WHERE U_Emp = '{0}'", EscaparSql(Mac)));
                    if (!oRecordset.EoF)
                    {
                        //Caso exita, atualiza o horímetro desta máquina
                        if (oUserTable.GetByKey(oRecordset.Fields.Item("Code").Value.ToString().Trim()))
                        {
                            DateTime dataGravada = DateTime.Parse(oUserTable.UserFields.Fields.Item("U_Data").Value.ToString());
                            string dGravada = dataGravada.ToShortDateString();
                            DateTime dataLeitura = DateTime.Parse(DtHor.Columns.Item("colDtCol").Cells.Item(i).Value.ToString().Trim());
                            string dLeitura = dataLeitura.ToShortDateString();
                            if (dGravada == dLeitura)
                            {
                                throw new Exception(String.Format("Maquina {0} já foi atualizada", Mac));
                            }
                            try
                            {
                                hora = int.Parse(DtHor.Columns.Item("colHor").Cells.Item(i).Value.ToString().Trim());
                                // horatu comes from the U_Hor of the record found, not from the
                                // data table.
                                horatu = int.Parse(oRecordset.Fields.Item("U_Hor").Value.ToString().Trim());
                            }
                            catch
                            {
                                throw new Exception("Valor do horímetro não apontado");
                            }


                            if (hora / 250 == 0)
                            {
                                amult = ((hora / 250) + 1);
                            }
                            else
                            {
                                resul = Convert.ToDouble(hora) / 250;
                                amult = Convert.ToInt32(Math.Ceiling(resul));
                            }

                            Manuthorimetro = amult * 250;
                            Manuthorimetro -= hora;
                            
                            oUserTable.UserFields.Fields.Item("U_Hor").Value = hora.ToString().Trim();
                            oUserTable.UserFields.Fields.Item("U_Horim").Value = Manuthorimetro.ToString().Trim();                           
                            // U_Data is written in the current culture's short date form here,
                            // whereas Processar writes dd/MM/yyyy.
                            oUserTable.UserFields.Fields.Item("U_Data").Value = DateTime.Parse(DtHor.Columns.Item("colDtCol").Cells.Item(i).Value.ToString().Trim()).ToShortDateString();

                            oUserTable.Update();
                        }
                    }
                }

            }
            catch (Exception erro)
            {

                B1Connections.theAppl.MessageBox(erro.Message, 1, "Ok", "", "");
            }



        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted T-SQL literal. For
        /// example, O'Neil becomes O''Neil, and null is returned as null.
        /// </summary>
        private static string EscaparSql(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }
    }
}
