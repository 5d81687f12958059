/*
 * Loads a pipe-separated return file of service orders into the order grid, shows each order's
 * item and reading files in two detail grids, and then turns the flagged orders into documents and
 * call updates. The static Itens and Horimetro objects act as per-order caches shared by all
 * instances. The Preencher methods fill the detail grids from these caches or from the order's
 * I.txt and H.txt files, and the Atualizar methods write grid edits back into them. Processar
 * depends on that order of calls: it first saves the edits of the selected row, then, for each
 * flagged row, selects it, reloads its details, runs the checks for its situation and does its
 * work in one company transaction. Flagged rows that did not fail have their line taken out of
 * OS_Retorno.txt and, with their detail files, moved into a folder named after the current time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using B1WizardBase;
using SAPbobsCOM;
using SAPbouiCOM;
using global::IntegracaoSync.Entidades;
using global::IntegracaoSync.DAL;

namespace IntegracaoSync.BLL
{
    /// <summary>
    /// All working state sits in the form's data tables and in the static Itens and Horimetro
    /// fields, so every instance of this class reads and writes the same caches.
    /// </summary>
    class BLLConferenciaOSHorItens
    {
            
        /// <summary>
        /// Per-order cache of item lines, keyed by the numeric order code. When GetByKey finds the
        /// code, the grid is rebuilt from its lines through SetCurrentLine. Otherwise the item file
        /// is read and each row is stored with AddItens and then AddDictionary. Nothing in this
        /// class assigns it, so it must be set before any fill or update method runs.
        /// </summary>
        public static ItensOs Itens;
        /// <summary>
        /// Per-order cache of readings, used the same way as Itens but with AddHorimetros. Its
        /// DataColeta is stored as eight-digit text, year first. It must also be set before use.
        /// </summary>
        public static HorimetroOs Horimetro;
        /// <summary>
        /// Points at the form's DtItemOs table after PreencherItens or CarregarTodosItens runs. It
        /// is the same object, so later changes to the grid table show through it.
        /// </summary>
        public DataTable DtItensOs { get; set; }

        /// <summary>
        /// Runs every row flagged "Y" in DtOs, one transaction per order. When an order throws,
        /// its message is shown, only its own open transaction is rolled back, and the next orders
        /// still run. After the loop the orders that went through are archived; the grids are
        /// cleared only when no order was refused.
        /// </summary>
        public void Processar(Form oForm)
        {
            int ServiceCallId = 0;
            int v_CodOsB = 0;
            string Documento = "";
            // Zero-based indexes of the OsTable rows whose order threw. The archive loop skips
            // these rows, and a non-empty list keeps the grids filled at the end.
            List<int> Recusadas = new List<int>();
            
            DataTable OsTable = oForm.DataSources.DataTables.Item("DtOs");
            DataTable ItensOsTable = oForm.DataSources.DataTables.Item("DtItemOs");
            DataTable HorOsTable = oForm.DataSources.DataTables.Item("DtHorOs");
            
            StockTransfer ConfTransferencia = (StockTransfer)B1Connections.diCompany.GetBusinessObject(BoObjectTypes.oStockTransfer);
            ServiceCalls OrdemServico = (ServiceCalls)B1Connections.diCompany.GetBusinessObject(BoObjectTypes.oServiceCalls);
            // One recordset serves every validation query. Each DoQuery replaces the last result,
            // so every EoF test reads only the query just above it, and EoF true means no row
            // matched.
            Recordset QueryOs = ((Recordset)(B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset)));
            
            BLLTransferencia BLLTransf = new BLLTransferencia();
            BLLEntrega BLLEntrega = new BLLEntrega();
            BLLOrdemServico BLLOs = new BLLOrdemServico();
            BLLConferenciaHorimetro BLLHorimetro = new BLLConferenciaHorimetro();
            
            Matrix Matriz = ((Matrix)oForm.Items.Item("mtxOs").Specific);
            // Copies what the user typed into mtxOs, including the colAtu flags and colSit values,
            // into DtOs so the loop reads the edited values.
            Matriz.FlushToDataSource();

            ProgressBar ProgressBar = null;
            try
            {
               // The bar's maximum is the number of rows, and the loop steps it once for every
               // row, flagged or not.
               ProgressBar = B1Connections.theAppl.StatusBar.CreateProgressBar("Processando", OsTable.Rows.Count, true);

               oForm.Items.Item("txtCam").Click();

               // atualiza os itens e horimetro do DS na tela para o DS do DIAPI
               AtualizarItens(oForm);
               // Both calls store the edits made in the detail grids of the currently selected
               // order into the caches. They must run before the loop, because PreencherItens and
               // PreencherHorimetro inside it overwrite DtItemOs and DtHorOs with each processed
               // order's lines.
               AtualizarHorimetro(oForm);

               for (int i = 0; i < OsTable.Rows.Count; i++)
               {
                  ProgressBar.Value += 1;
                  string OS = OsTable.Columns.Item("colOrd").Cells.Item(i).Value.ToString();

                  // Only a value of exactly Y after trimming counts. A lowercase y or an empty
                  // cell skips the row, which is then neither processed nor archived.
                  if (OsTable.Columns.Item("colAtu").Cells.Item(i).Value.ToString().Trim() == "Y")
                  {
                     try
                     {
                     // Only flagged rows are looked up, so an unflagged row with no order code
                     // (a blank line of the file) stops nothing.
                     ServiceCallId = LocalizaOS(OsTable.Columns.Item("colOrd").Cells.Item(i).Value.ToString());
                     // Grid rows start at 1 and DataTable rows at 0, so row i of OsTable is grid
                     // row i+1. With multi-select off, this row becomes the only selected one,
                     // which is what makes PreencherItens and PreencherHorimetro load this order's
                     // lines into DtItemOs and DtHorOs.
                     Matriz.SelectRow(i + 1, true, false);
                     PreencherItens(oForm);
                     PreencherHorimetro(oForm);

                      OrdemServico.GetByKey(ServiceCallId);
                      bool PossuiItensServico = VerificaSePossuiItensServico(ServiceCallId);
                      // Reset for each order, so a number left by the previous order is not passed
                      // to AtualizaOS when this order creates no document.
                      Documento = "";

                     // Trimmed and upper-cased, so "Concluido " matches CONCLUIDO. A situation
                     // that is not listed falls to default, does nothing and raises no error, and
                     // the row is still archived after the loop.
                     string sit = OsTable.Columns.Item("colSit").Cells.Item(i).Value.ToString().Trim().ToUpper();
                     switch (sit)
                     {
                        case "SEPARADA":
                           // The call is refused when it has a SEPA activity and its separation
                           // date is already filled. All checks run before StartTransaction, so a
                           // refusal leaves nothing to roll back.
                           QueryOs.DoQuery("SELECT * FROM OCLG T0 INNER JOIN OSCL T1 ON T0.parentId = T1.callId WHERE T0.parentId = '" + ServiceCallId.ToString() + "' AND T0.parentType = '191' AND T0.U_SBZ_Coletor = 'SEPA' AND T1.U_SBZ_DtSep IS NOT NULL");
                           if (!QueryOs.EoF)
                           {
                              throw new Exception("Já foi gerada separação para a OS " + ServiceCallId.ToString());
                           }

                           // Requires at least one SEPA activity on the call. With none, the
                           // separation file is reported as not generated.
                           QueryOs.DoQuery("SELECT * FROM OCLG T0 INNER JOIN OSCL T1 ON T0.parentId = T1.callId WHERE T0.parentId = '" + ServiceCallId.ToString() + "' AND T0.parentType = '191' AND T0.U_SBZ_Coletor = 'SEPA'");
                           if (QueryOs.EoF)
                           {
                              throw new Exception("O arquivo de separação para a OS " + ServiceCallId.ToString() + " não foi gerado");
                           }

                           // Refuses when the call has any activity and its separation date is
                           // filled, whatever the activity's tag.
                           QueryOs.DoQuery("SELECT * FROM OCLG T0 INNER JOIN OSCL T1 ON T0.parentId = T1.callId WHERE T0.parentId = '" + ServiceCallId.ToString() + "' AND T0.parentType = '191' AND T1.U_SBZ_DtSep IS NOT NULL");
                           if (!QueryOs.EoF)
                           {
                              throw new Exception("Já foi gerada separação para a OS " + ServiceCallId.ToString());
                           }

                           // If any step between here and the commit throws, the catch below rolls
                           // this open transaction back.
                           B1Connections.diCompany.StartTransaction();
                            // Orders whose call is marked as having service items get no transfer,
                            // and Documento stays empty.
                            if (!PossuiItensServico)
                                Documento = BLLTransf.GerarTransferencia(OsTable, i, ServiceCallId, oForm);
                            // Records a Transferencia step on the call with the transfer number in
                            // Documento, or with an empty string when no transfer was made.
                            BLLOs.AtualizaOS(ServiceCallId, DAL.DALOrdemServico.tp_Os.Transferencia, BoObjectTypes.oStockTransfer, Documento, OsTable, i, "", "", false);

                           // Guarded by InTransaction, so the commit is skipped when no
                           // transaction is open.
                           if (B1Connections.diCompany.InTransaction) { B1Connections.diCompany.EndTransaction(BoWfTransOpt.wf_Commit); }
                           break;
                        case "CONCLUIDO":
                           // A completion first needs a SEPA activity on the call.
                           QueryOs.DoQuery("SELECT * FROM OCLG T0 INNER JOIN OSCL T1 ON T0.parentId = T1.callId WHERE T0.parentId = '" + ServiceCallId.ToString() + "' AND T0.parentType = '191' AND T0.U_SBZ_Coletor = 'SEPA'");
                           if (QueryOs.EoF)
                           {
                              throw new Exception("O arquivo de separação para a OS " + ServiceCallId.ToString() + " não foi gerado");
                           }

                           // A REME activity means the call was already completed, so the order is
                           // refused.
                           QueryOs.DoQuery("SELECT * FROM OCLG T0 INNER JOIN OSCL T1 ON T0.parentId = T1.callId WHERE T0.parentId = '" + ServiceCallId.ToString() + "' AND T0.parentType = '191' AND T0.U_SBZ_Coletor = 'REME'");
                           if (!QueryOs.EoF)
                           {
                              throw new Exception("OS " + ServiceCallId.ToString() + " já foi concluída");
                           }
                           // The SEPA check above already found an activity, so this fails exactly
                           // when the call's separation date is null or empty.
                           QueryOs.DoQuery("SELECT * FROM OCLG T0 INNER JOIN OSCL T1 ON T0.parentId = T1.callId WHERE T0.parentId = '" + ServiceCallId.ToString() + "' AND T0.parentType = '191' AND (T1.U_SBZ_DtSep IS NULL OR T1.U_SBZ_DtSep = '')");
                           if (!QueryOs.EoF)
                           {
                              throw new Exception("A data de separação da OS " + ServiceCallId.ToString() + " esta em branco");
                           }

                           // The transaction opens only after every check has passed.
                           B1Connections.diCompany.StartTransaction();
                            // The delivery date comes from the first reading row, or from the
                            // order's execution date when there is no reading.
                            if (!PossuiItensServico)
                                Documento = BLLEntrega.GerarEntrega(OsTable, i, ServiceCallId, oForm, BLLEntrega.tp_Doc.Esboco, DateTime.Parse((HorOsTable.Rows.Count > 0 ? HorOsTable.Columns.Item("colDtCol").Cells.Item(0) : OsTable.Columns.Item("colDtExec").Cells.Item(i)).Value.ToString().Trim()));
                           // Writes the readings in HorOsTable, which PreencherHorimetro loaded
                           // for this order. This happens before the commit, so an exception here
                           // rolls the transaction back.
                           BLLHorimetro.AtualizarHorimetro(HorOsTable);
                           // Records a Remessa step with the delivery number and the row's
                           // technician. The last argument is true here, while the Transferencia
                           // update passes false.
                           BLLOs.AtualizaOS(ServiceCallId, DAL.DALOrdemServico.tp_Os.Remessa, BoObjectTypes.oDeliveryNotes, Documento, OsTable, i, "", OsTable.Columns.Item("colTec").Cells.Item(i).Value.ToString().Trim(), true);

                           if (B1Connections.diCompany.InTransaction) { B1Connections.diCompany.EndTransaction(BoWfTransOpt.wf_Commit); }
                           break;
                        case "PREVENTIVA VISUAL":
                        case "TROCA DE PNEU":
                        case "CORRETIVA":
                           // These situations create a new corrective call instead of updating
                           // call ServiceCallId.
                           OS = OsTable.Columns.Item("colOrd").Cells.Item(i).Value.ToString();
                           string CodNoSysOrigem = "";
                           // Uses the same ten-character threshold as LocalizaOS. A code such as
                           // 12345 passes an empty origin code, while a code of ten or more
                           // characters is passed as it stands, untrimmed.
                           if (OS.Trim().Length >= 10)
                           {
                              CodNoSysOrigem = OS;
                           }
                           else
                           {
                              CodNoSysOrigem = "";
                           }

                           // Duplicate checks here match on the activity Details text, not on call
                           // ServiceCallId. Quotes are doubled to keep the literal intact.
                           QueryOs.DoQuery("SELECT * FROM OCLG T0 INNER JOIN OSCL T1 ON T0.parentId = T1.callId WHERE T0.Details = '" + OS.Trim().Replace("'", "''") + "' AND T0.parentType = '191' AND T0.U_SBZ_Coletor = 'CORR'");
                           // The message names ServiceCallId, the call found for this row, even
                           // though the match was made on the Details text.
                           if (!QueryOs.EoF)
                           {
                              throw new Exception("Já foi gerada correção para a OS " + ServiceCallId.ToString());
                           }
                           // Refuses when any activity with the same Details belongs to a call
                           // whose separation date is null or empty.
                           QueryOs.DoQuery("SELECT * FROM OCLG T0 INNER JOIN OSCL T1 ON T0.parentId = T1.callId WHERE T0.Details = '" + OS.Trim().Replace("'", "''") + "' AND T0.parentType = '191' AND (T1.U_SBZ_DtSep IS NULL OR T1.U_SBZ_DtSep = '')");
                           if (!QueryOs.EoF)
                           {
                              throw new Exception("A data de separação da OS " + OS.Trim() + " esta em branco");
                           }
                           // Opens one transaction after both checks, covering the new call, the
                           // delivery and the updates below.
                           B1Connections.diCompany.StartTransaction();

                           // GerarOrdemServico returns the new call number as text. int.Parse
                           // throws on anything non-numeric, which sends the order to the catch
                           // and rolls it back.
                           v_CodOsB = int.Parse(BLLOs.GerarOrdemServico(i, oForm, sit, OsTable.Columns.Item("colTec").Cells.Item(i).Value.ToString().Trim(), CodNoSysOrigem));
                           // Links the new call to the original call ServiceCallId.
                           BLLOs.AtualizaOS(v_CodOsB, DAL.DALOrdemServico.tp_Os.Corretiva, OsTable, i, ServiceCallId.ToString());

                            // The delivery is made for the new call v_CodOsB, not for
                            // ServiceCallId, with the same date choice as the CONCLUIDO branch.
                            if (!PossuiItensServico)
                                Documento = BLLEntrega.GerarEntrega(OsTable, i, v_CodOsB, oForm, BLLEntrega.tp_Doc.Esboco, DateTime.Parse((HorOsTable.Rows.Count > 0 ? HorOsTable.Columns.Item("colDtCol").Cells.Item(0) : OsTable.Columns.Item("colDtExec").Cells.Item(i)).Value.ToString().Trim()));

                           // A second update on the new call, made after the delivery, records the
                           // Esboco_Alerta step.
                           BLLOs.AtualizaOS(v_CodOsB, DAL.DALOrdemServico.tp_Os.Esboco_Alerta, OsTable, i, "");
                           // Readings are written as in the CONCLUIDO branch, before the commit.
                           BLLHorimetro.AtualizarHorimetro(HorOsTable);

                           if (B1Connections.diCompany.InTransaction) { B1Connections.diCompany.EndTransaction(BoWfTransOpt.wf_Commit); }
                           break;
                        // Unknown situations open no transaction and raise no error, and the row
                        // counts as processed.
                        default:
                           break;
                     }
                     }
                     catch (Exception Ex)
                     {
                        // A refused order is shown and rolled back, is not archived, and the
                        // next orders still run.
                        B1Connections.theAppl.MessageBox(Ex.Message);
                        // InTransaction is false when a check threw before StartTransaction, so
                        // the rollback runs only while this order's own transaction is open.
                        // Earlier orders are already committed.
                        if (B1Connections.diCompany.InTransaction) { B1Connections.diCompany.EndTransaction(BoWfTransOpt.wf_RollBack); }
                        // i is the DataTable index, the same index the archive loop tests.
                        Recusadas.Add(i);
                     }
                  }
               }
               // Set to null so the outer catch does not stop the bar a second time.
               ProgressBar.Stop();
               ProgressBar = null;

               B1Connections.theAppl.StatusBar.SetText("Movendo arquivos", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);


               // Archiving runs only after the loop, for the flagged rows that were not refused.
               // Each flagged row gets its own folder.
               for (int i = 0; i < OsTable.Rows.Count; i++)
               {
                  // Uses the same flag test as the first loop, so only flagged rows that did not
                  // throw are archived, rows with an unknown situation included.
                  if (OsTable.Columns.Item("colAtu").Cells.Item(i).Value.ToString().Trim() == "Y" && !Recusadas.Contains(i))
                  {
                     string DirDestino;
                     // This is the directory that LerArquivoOs read OS_Retorno.txt from. It is
                     // fetched again for each row.
                     DirDestino = new DALConfiguracaoAutomacao().RetornaDiretorioRetorno();

                     // The folder name is the date as ddMMyyyy followed by HHmmss. At 9:05:07 the
                     // suffix is "090507". Rows handled in the same second share a folder.
                     string valorDirDestino = Path.Combine(DirDestino, DateTime.Today.Date.ToString("ddMMyyyy").Trim() + DateTime.Now.ToString("HHmmss"));

                     //cria a pasta
                     if (!Directory.Exists(valorDirDestino)) { Directory.CreateDirectory(valorDirDestino); }

                     StringBuilder TxtSemItem;
                     TxtSemItem = new StringBuilder();

                     // The whole file is read before the writer opens it, because the StreamWriter
                     // truncates the file on open. Both use Windows-1252, as LerArquivoOs does.
                     string[] AqLinhas = File.ReadAllLines(DirDestino + "\\OS_Retorno.txt", Encoding.GetEncoding(1252));
                     // The false argument makes the writer overwrite the file, which is why
                     // AqLinhas was read first.
                     StreamWriter TxtSWSemItem = new StreamWriter(DirDestino + "\\OS_Retorno.txt", false, Encoding.GetEncoding(1252));
                     String TextMover = "";

                     foreach (string linha in AqLinhas)
                     {
                        String[] vetor = linha.Split('|');

                        // A line is kept unless its untrimmed first field equals the row's trimmed
                        // order code. For lines of orders 123 and 456 and row 123, the file is
                        // rewritten with only the 456 line, and TextMover holds the 123 line. When
                        // several lines match, all are dropped and TextMover keeps the last one.
                        // When none matches, TextMover stays empty and a blank line is appended to
                        // the archive.
                        if (vetor[0] != OsTable.Columns.Item("colOrd").Cells.Item(i).Value.ToString().Trim())
                        {
                           TxtSemItem.AppendLine(linha);
                        }
                        else
                        {
                           TextMover = linha;
                        }
                     }
                     String txtremover = TxtSemItem.ToString();
                     // AppendLine ends every kept line with a line break, so the rewritten file
                     // ends with one too. With no kept lines the file becomes empty.
                     TxtSWSemItem.Write(txtremover);
                     TxtSWSemItem.Close();

                     // Adds the removed line to the archive copy, after those of earlier rows.
                     StreamWriter txt = new StreamWriter(valorDirDestino + "\\OS_Retorno.txt", true, Encoding.GetEncoding(1252));
                     txt.WriteLine(TextMover);
                     txt.Close();

                     // The detail files are named from the grid code as text, untrimmed, and are
                     // moved only when they exist. A row with neither file still has its line
                     // archived.
                     if (File.Exists(DirDestino + "\\" + OsTable.Columns.Item("colOrd").Cells.Item(i).Value.ToString() + "I.txt"))
                     {
                        File.Move(Path.Combine(DirDestino, OsTable.Columns.Item("colOrd").Cells.Item(i).Value.ToString() + "I.txt"), Path.Combine(valorDirDestino, OsTable.Columns.Item("colOrd").Cells.Item(i).Value.ToString() + "I.txt"));
                     }

                     // Same move for the reading file.
                     if (File.Exists(DirDestino + "\\" + OsTable.Columns.Item("colOrd").Cells.Item(i).Value.ToString() + "H.txt"))
                     {
                        File.Move(Path.Combine(DirDestino, OsTable.Columns.Item("colOrd").Cells.Item(i).Value.ToString() + "H.txt"), Path.Combine(valorDirDestino, OsTable.Columns.Item("colOrd").Cells.Item(i).Value.ToString() + "H.txt"));
                     }
                  }
               }

               // Each branch already commits its own work, so this acts only when a transaction is
               // still open at this point.
               if (B1Connections.diCompany.InTransaction) { B1Connections.diCompany.EndTransaction(BoWfTransOpt.wf_Commit); }

               // After a refusal the grids stay as they are, so the user can change the flags.
               if (Recusadas.Count == 0)
               {
               // Clears DtOs, DtItemOs and DtHorOs and refreshes the three grids. The Itens and
               // Horimetro caches are left as they are.
               LimparMatrix(oForm);
               }
               B1Connections.theAppl.StatusBar.SetText("Processo finalizado", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
            }
            catch (Exception Ex)
            {
               // Reached for errors outside the per-order catch, such as in AtualizarItens or
               // while moving files. Orders already committed stay committed, and archiving stops
               // at the row that failed.
               B1Connections.theAppl.MessageBox(Ex.Message);
               // Rolls back any transaction still open when the error happened.
               if (B1Connections.diCompany.InTransaction) { B1Connections.diCompany.EndTransaction(BoWfTransOpt.wf_RollBack); }
               if (ProgressBar != null)
               {
                  ProgressBar.Stop();
               }
            }
         }

        /// <summary>
        /// Clears all three grids first. Each line of OS_Retorno.txt then becomes one row of DtOs,
        /// numbered from 1 in colLin.
        /// </summary>
        public void LerArquivoOs(Form oForm)
        {
            LimparMatrix(oForm);
            DataTable Dt = oForm.DataSources.DataTables.Item("DtOs");
            
            StreamReader TxtOs = null;
            try
            {
                // A missing file throws here and is reported by the catch. The finally still
                // reloads the grid, which then shows no rows.
                TxtOs = new StreamReader(new DALConfiguracaoAutomacao().RetornaDiretorioRetorno() + "\\OS_Retorno.txt", Encoding.GetEncoding(1252));
                String line;
                int Linha = 0;

                while ((line = TxtOs.ReadLine()) != null)
                {
                    Linha++;
                    // The row is added before the line is split. A line with fewer than nine
                    // fields therefore throws at the first missing index, leaves a partly filled
                    // row at the end, and stops the read at that line.
                    Dt.Rows.Add();
                    String[] Vetor = line.Split('|');

                    Dt.Columns.Item("colLin").Cells.Item(Dt.Rows.Count - 1).Value = Linha.ToString();
                    Dt.Columns.Item("colOrd").Cells.Item(Dt.Rows.Count - 1).Value = Vetor[0].Trim();

                    Dt.Columns.Item("colSit").Cells.Item(Dt.Rows.Count - 1).Value = Vetor[1].Trim();
                    Dt.Columns.Item("colDtExec").Cells.Item(Dt.Rows.Count - 1).Value = Vetor[2].Trim();
                    // Field 4 goes to the start hour and field 3 to the end date. The file order
                    // is execution date, end date, start hour, end hour.
                    Dt.Columns.Item("colHrIni").Cells.Item(Dt.Rows.Count - 1).Value = Vetor[4].Trim();
                    Dt.Columns.Item("colDtFin").Cells.Item(Dt.Rows.Count - 1).Value = Vetor[3].Trim();
                    Dt.Columns.Item("colHrFin").Cells.Item(Dt.Rows.Count - 1).Value = Vetor[5].Trim();
                    Dt.Columns.Item("colPau").Cells.Item(Dt.Rows.Count - 1).Value = Vetor[6].Trim();
                    Dt.Columns.Item("colObs").Cells.Item(Dt.Rows.Count - 1).Value = Vetor[7].Trim();
                    Dt.Columns.Item("colTec").Cells.Item(Dt.Rows.Count - 1).Value = Vetor[8].Trim();
                }
            }
            catch (Exception ex)
            {
                B1Connections.theAppl.MessageBox(ex.Message);
            }
            finally
            {
                // The reader is closed and the grid reloaded on success or failure, so rows read
                // before an error stay visible.
                if (TxtOs != null)
                {
                    TxtOs.Close();
                }
                ((Matrix)(oForm.Items.Item("mtxOs").Specific)).LoadFromDataSource();
            }
        }

        /// <summary>
        /// Clears DtItemOs and fills it from the order's item file, whose fields are order, product
        /// code, quantity and description. A missing file leaves the table empty. Unlike
        /// LerArquivoOs there is no catch, so read and parse errors reach the caller.
        /// </summary>
        public void LerArquivoItens(Form oForm, long OrdemServico)
        {
            DataTable Dt = oForm.DataSources.DataTables.Item("DtItemOs");
            Dt.Rows.Clear();

            if (!File.Exists(new DALConfiguracaoAutomacao().RetornaDiretorioRetorno() + "\\" + OrdemServico.ToString() + "I.txt"))
            {
                return;
            }

            // The file name uses the numeric code, so leading zeros are lost: a grid code 00123
            // looks for 123I.txt.
            StreamReader TxtItens = new StreamReader(new DALConfiguracaoAutomacao().RetornaDiretorioRetorno() + "\\" + OrdemServico.ToString() + "I.txt", Encoding.GetEncoding(1252));
            String line;
            int Linha = 0;

            try
            {
            while ((line = TxtItens.ReadLine()) != null)
            {
                Linha++;
                Dt.Rows.Add();
                String[] Vetor = line.Split('|');

                Dt.Columns.Item("colLin").Cells.Item(Dt.Rows.Count - 1).Value = Linha.ToString();
                Dt.Columns.Item("colOrd").Cells.Item(Dt.Rows.Count - 1).Value = Vetor[0].Trim();

                Dt.Columns.Item("colCdProd").Cells.Item(Dt.Rows.Count - 1).Value = Vetor[1].Trim();
                Dt.Columns.Item("colDesc").Cells.Item(Dt.Rows.Count - 1).Value = Vetor[3].Trim();
                // The quantity is parsed with the current culture. A bad number throws out of this
                    // method after the file is closed.
                Dt.Columns.Item("colQtdApn").Cells.Item(Dt.Rows.Count - 1).Value = double.Parse(Vetor[2].Trim());
            }
            }
            finally
            {
            TxtItens.Close();
            }
        }

        /// <summary>
        /// Same pattern for the reading file. Field 0 is the machine, 1 the reading, 2 the
        /// collection date and 4 the order; field 3 is not read.
        /// </summary>
        public void LerArquivoHorimetro(Form oForm, long OrdemServico)
        {
            DataTable Dt = oForm.DataSources.DataTables.Item("DtHorOs");
            Dt.Rows.Clear();

            if (!File.Exists(new DALConfiguracaoAutomacao().RetornaDiretorioRetorno() + "\\" + OrdemServico.ToString() + "H.txt"))
            {
                return;
            }

            StreamReader TxtHor = new StreamReader(new DALConfiguracaoAutomacao().RetornaDiretorioRetorno() + "\\" + OrdemServico.ToString() + "H.txt", Encoding.GetEncoding(1252));
            String line;
            int Linha = 0;

            try
            {
            while ((line = TxtHor.ReadLine()) != null)
            {
                Linha++;
                Dt.Rows.Add();
                String[] Vetor = line.Split('|');

                Dt.Columns.Item("colLin").Cells.Item(Dt.Rows.Count - 1).Value = Linha.ToString();
                Dt.Columns.Item("colOrd").Cells.Item(Dt.Rows.Count - 1).Value = Vetor[4].Trim();

                Dt.Columns.Item("colMaq").Cells.Item(Dt.Rows.Count - 1).Value = Vetor[0].Trim();
                // The reading is parsed with the current culture. Bad text throws out of the
                // method after the finally closes the file.
                Dt.Columns.Item("colHor").Cells.Item(Dt.Rows.Count - 1).Value = double.Parse(Vetor[1].Trim());
                Dt.Columns.Item("colDtCol").Cells.Item(Dt.Rows.Count - 1).Value = Vetor[2].Trim();
            }
            }
            finally
            {
            TxtHor.Close();
            }
        }

        /// <summary>
        /// Acts on the first selected row of mtxOs only. The order's lines come from the Itens
        /// cache when present, so edits saved by AtualizarItens are shown. Otherwise the item file
        /// is read and its rows are stored in the cache. mtxItensOs is reloaded at the end even
        /// when no row is selected.
        /// </summary>
        public void PreencherItens(Form oForm)
        {
            long OsArquivo;
            int ServiceCallId;
            
            Matrix MatrizOs = ((Matrix)oForm.Items.Item("mtxOs").Specific);
            Matrix MatrizItemOs = ((Matrix)oForm.Items.Item("mtxItensOs").Specific);
            DataTable DtItens = oForm.DataSources.DataTables.Item("DtItemOs");

            for (int i = 1; i <= MatrizOs.RowCount; i++)
            {
               if (MatrizOs.IsRowSelected(i))
               {
                  ServiceCallId = LocalizaOS(((EditText)(MatrizOs.Columns.Item("colOrd").Cells.Item(i).Specific)).Value.ToString().Trim());

                  // The code must be all digits here, even when it has ten or more characters. A
                  // code with letters throws FormatException.
                  OsArquivo = long.Parse(((EditText)(MatrizOs.Columns.Item("colOrd").Cells.Item(i).Specific)).Value.ToString().Trim());

                  if (Itens.GetByKey(OsArquivo) == true)
                  {
                     // Cleared only on the cache path, because LerArquivoItens clears the table
                     // itself on the other path.
                     DtItens.Rows.Clear();
                     for (int a = 0; a < Itens.Count; a++)
                     {
                        Itens.SetCurrentLine(a);
                        DtItens.Rows.Add();

                        DtItens.Columns.Item("colLin").Cells.Item(DtItens.Rows.Count - 1).Value = (a + 1).ToString();
                        DtItens.Columns.Item("colOrd").Cells.Item(DtItens.Rows.Count - 1).Value = Itens.OrdemServico;
                        DtItens.Columns.Item("colCdProd").Cells.Item(DtItens.Rows.Count - 1).Value = Itens.Item;
                        DtItens.Columns.Item("colDesc").Cells.Item(DtItens.Rows.Count - 1).Value = Itens.DescricaoItem;
                        // colLin is renumbered from 1 here, and the quantity goes through
                        // BLLFuncoes.TropicalizaNumero before it reaches the grid.
                        DtItens.Columns.Item("colQtdApn").Cells.Item(DtItens.Rows.Count - 1).Value = BLLFuncoes.TropicalizaNumero(Itens.Quantidade);
                     }
                  }
                  else
                  {
                     LerArquivoItens(oForm, OsArquivo);
                     Itens.ClearList();
                     Itens.OrdemServico = OsArquivo.ToString();
                     Itens.Item = "";
                     Itens.DescricaoItem = "";
                     Itens.Quantidade = "";
                     // The entry is built from DtItens after the file has been read into it.
                     // AddDictionary runs even when the file had no rows.
                     for (int a = 0; a < DtItens.Rows.Count; a++)
                     {
                        Itens.Item = DtItens.Columns.Item("colCdProd").Cells.Item(a).Value.ToString().Trim();
                        Itens.DescricaoItem = DtItens.Columns.Item("colDesc").Cells.Item(a).Value.ToString().Trim();
                        Itens.Quantidade = DtItens.Columns.Item("colQtdApn").Cells.Item(a).Value.ToString().Trim();
                        Itens.AddItens();
                     }
                     Itens.AddDictionary();
                  }
                  DtItensOs = DtItens;
                  // Stops at the first selected row, so with several rows selected only the lowest
                  // one is loaded.
                  break;
               }
            }
            MatrizItemOs.LoadFromDataSource();
        }

        /// <summary>
        /// Mirrors PreencherItens for readings. The first selected row of mtxOs is loaded into
        /// DtHorOs from the Horimetro cache or from its reading file, and mtxHorOs is reloaded.
        /// </summary>
        public void PreencherHorimetro(Form oForm)
        {
            long OsArquivo;
            int ServiceCallId;
            
            Matrix MatrizOs = ((Matrix)oForm.Items.Item("mtxOs").Specific);
            Matrix MatrizHorimetroOs = ((Matrix)oForm.Items.Item("mtxHorOs").Specific);
            DataTable DtHorimetro = oForm.DataSources.DataTables.Item("DtHorOs");

            for (int i = 1; i <= MatrizOs.RowCount; i++)
            {
               if (MatrizOs.IsRowSelected(i))
               {
                  ServiceCallId = LocalizaOS(((EditText)(MatrizOs.Columns.Item("colOrd").Cells.Item(i).Specific)).Value.ToString().Trim());
                  OsArquivo = long.Parse(((EditText)(MatrizOs.Columns.Item("colOrd").Cells.Item(i).Specific)).Value.ToString().Trim());
                  if (Horimetro.GetByKey(OsArquivo) == true)
                  {
                     DtHorimetro.Rows.Clear();
                     for (int a = 0; a < Horimetro.Count; a++)
                     {
                        Horimetro.SetCurrentLine(a);
                        DtHorimetro.Rows.Add();
                        
                        DtHorimetro.Columns.Item("colLin").Cells.Item(DtHorimetro.Rows.Count - 1).Value = (a + 1).ToString();
                        DtHorimetro.Columns.Item("colOrd").Cells.Item(DtHorimetro.Rows.Count - 1).Value = Horimetro.OrdemServico;
                        DtHorimetro.Columns.Item("colMaq").Cells.Item(DtHorimetro.Rows.Count - 1).Value = Horimetro.Maquina;
                        // On the cache path the stored text goes into the grid, so colDtCol then
                        // holds the eight-digit, year-first form instead of the file's text.
                        DtHorimetro.Columns.Item("colHor").Cells.Item(DtHorimetro.Rows.Count - 1).Value = Horimetro.Horimetro;
                        DtHorimetro.Columns.Item("colDtCol").Cells.Item(DtHorimetro.Rows.Count - 1).Value = Horimetro.DataColeta;
                     }
                  }
                  else
                  {
                     LerArquivoHorimetro(oForm, OsArquivo);
                     Horimetro.ClearList();
                     Horimetro.OrdemServico = OsArquivo.ToString();
                     Horimetro.Maquina = "";
                     Horimetro.Horimetro = "";
                     Horimetro.DataColeta = "";
                     for (int a = 0; a < DtHorimetro.Rows.Count; a++)
                     {
                        Horimetro.Maquina = DtHorimetro.Columns.Item("colMaq").Cells.Item(a).Value.ToString().Trim();
                        Horimetro.Horimetro = DtHorimetro.Columns.Item("colHor").Cells.Item(a).Value.ToString().Trim();
                        // The file's date is parsed with the current culture and stored as
                        // yyyyMMdd. A date that does not parse throws out of this method.
                        Horimetro.DataColeta = DateTime.Parse(DtHorimetro.Columns.Item("colDtCol").Cells.Item(a).Value.ToString().Trim()).ToString("yyyyMMdd");
                        Horimetro.AddHorimetros();
                     }
                     Horimetro.AddDictionary();
                  }
                  break;
               }
            }
            MatrizHorimetroOs.LoadFromDataSource();
        }

        /// <summary>
        /// Saves the item grid back into the cache for a selected order that already has an entry;
        /// orders not yet shown by PreencherItens are skipped. It relies on DtItemOs holding that
        /// order's lines, as it does after PreencherItens has loaded them.
        /// </summary>
        public void AtualizarItens(Form oForm)
        {
            long OsArquivo;
            
            Matrix MatrizOs = ((Matrix)oForm.Items.Item("mtxOs").Specific);
            Matrix MatrizItemOs = ((Matrix)oForm.Items.Item("mtxItensOs").Specific);
            DataTable DtItens = oForm.DataSources.DataTables.Item("DtItemOs");

            for (int i = 1; i <= MatrizOs.RowCount; i++)
            {
               if (MatrizOs.IsRowSelected(i))
               {
                  OsArquivo = long.Parse(((EditText)(MatrizOs.Columns.Item("colOrd").Cells.Item(i).Specific)).Value.ToString().Trim());
                  if (Itens.GetByKey(OsArquivo) == true)
                  {
                     // Copies the user's edits from mtxItensOs into DtItemOs before they are read.
                     MatrizItemOs.FlushToDataSource();
                     // The old entry is removed and rebuilt from the grid rows, so a line the user
                     // blanked is dropped from the cache.
                     Itens.Remove();
                     Itens.ClearList();
                     Itens.OrdemServico = OsArquivo.ToString();
                     for (int a = 0; a < DtItens.Rows.Count; a++)
                     {
                        // Rows with an empty product code are skipped. Values are stored untrimmed
                        // here, unlike on the file path.
                        if (DtItens.Columns.Item("colCdProd").Cells.Item(a).Value.ToString() != "")
                        {
                           Itens.Item = DtItens.Columns.Item("colCdProd").Cells.Item(a).Value.ToString();
                           Itens.Quantidade = DtItens.Columns.Item("colQtdApn").Cells.Item(a).Value.ToString();
                           Itens.DescricaoItem = DtItens.Columns.Item("colDesc").Cells.Item(a).Value.ToString();
                           Itens.AddItens();
                        }
                     }
                     Itens.AddDictionary();
                  }
               }
            }
        }

        /// <summary>
        /// Does for readings what AtualizarItens does for items. Despite their names, MatrizItemOs
        /// and DtItens here are mtxHorOs and DtHorOs.
        /// </summary>
        public void AtualizarHorimetro(Form oForm)
        {
            long OsArquivo;
            
            Matrix MatrizOs = ((Matrix)oForm.Items.Item("mtxOs").Specific);
            Matrix MatrizItemOs = ((Matrix)oForm.Items.Item("mtxHorOs").Specific);
            DataTable DtItens = oForm.DataSources.DataTables.Item("DtHorOs");

            for (int i = 1; i <= MatrizOs.RowCount; i++)
            {
               if (MatrizOs.IsRowSelected(i))
               {
                  OsArquivo = long.Parse(((EditText)(MatrizOs.Columns.Item("colOrd").Cells.Item(i).Specific)).Value.ToString().Trim());
                  if (Horimetro.GetByKey(OsArquivo) == true)
                  {
                     MatrizItemOs.FlushToDataSource();
                     Horimetro.Remove();
                     Horimetro.ClearList();
                     Horimetro.OrdemServico = OsArquivo.ToString();
                     for (int a = 0; a < DtItens.Rows.Count; a++)
                     {
                        // Rows with an empty machine are skipped.
                        if (DtItens.Columns.Item("colMaq").Cells.Item(a).Value.ToString() != "")
                        {
                            Horimetro.Maquina = DtItens.Columns.Item("colMaq").Cells.Item(a).Value.ToString();
                            Horimetro.Horimetro = DtItens.Columns.Item("colHor").Cells.Item(a).Value.ToString();
                            // The grid date is parsed again with the current culture and stored as
                            // yyyyMMdd.
                            Horimetro.DataColeta = DateTime.Parse(DtItens.Columns.Item("colDtCol").Cells.Item(a).Value.ToString()).ToString("yyyyMMdd");
                            Horimetro.AddHorimetros();
                        }
                     }
                     Horimetro.AddDictionary();
                  }
               }
            }
        }

        /// <summary>
        /// Empties the three form tables and reloads their grids so the screen matches. The Itens
        /// and Horimetro caches keep their entries, so when the same order is shown again its
        /// cached edits reappear.
        /// </summary>
        public void LimparMatrix(Form oForm)
        {
            DataTable DtOs = oForm.DataSources.DataTables.Item("DtOs");
            DtOs.Rows.Clear();

            DataTable DtItens = oForm.DataSources.DataTables.Item("DtItemOs");
            DtItens.Rows.Clear();

            DataTable DtHorimetro = oForm.DataSources.DataTables.Item("DtHorOs");
            DtHorimetro.Rows.Clear();

            ((Matrix)(oForm.Items.Item("mtxOs").Specific)).LoadFromDataSource();
            ((Matrix)(oForm.Items.Item("mtxItensOs").Specific)).LoadFromDataSource();
            ((Matrix)(oForm.Items.Item("mtxHorOs").Specific)).LoadFromDataSource();
        }

        /// <summary>
        /// Walks every row of mtxOs, selected or not, with the same cache-or-file logic as
        /// PreencherItens. Each pass overwrites DtItemOs, so the grid ends up showing only the last
        /// order's lines while each order passes through the cache. An empty grid only triggers the
        /// reload.
        /// </summary>
        public void CarregarTodosItens(Form oForm)
        {
            long OsArquivo;
            
            Matrix MatrizOs = ((Matrix)oForm.Items.Item("mtxOs").Specific);
            Matrix MatrizItemOs = ((Matrix)oForm.Items.Item("mtxItensOs").Specific);
            DataTable DtItens = oForm.DataSources.DataTables.Item("DtItemOs");

            for (int i = 1; i <= MatrizOs.RowCount; i++)
            {
                // Parsed as long, as elsewhere, so that long collector codes fit.
                OsArquivo = long.Parse(((EditText)(MatrizOs.Columns.Item("colOrd").Cells.Item(i).Specific)).Value.ToString().Trim());

                if (Itens.GetByKey(OsArquivo) == true)
                {
                    DtItens.Rows.Clear();
                    for (int a = 0; a < Itens.Count; a++)
                    {
                        Itens.SetCurrentLine(a);
                        DtItens.Rows.Add();

                        DtItens.Columns.Item("colLin").Cells.Item(DtItens.Rows.Count - 1).Value = (a + 1).ToString();
                        DtItens.Columns.Item("colOrd").Cells.Item(DtItens.Rows.Count - 1).Value = Itens.OrdemServico;
                        DtItens.Columns.Item("colCdProd").Cells.Item(DtItens.Rows.Count - 1).Value = Itens.Item;
                        DtItens.Columns.Item("colDesc").Cells.Item(DtItens.Rows.Count - 1).Value = Itens.DescricaoItem;
                        DtItens.Columns.Item("colQtdApn").Cells.Item(DtItens.Rows.Count - 1).Value = BLLFuncoes.TropicalizaNumero(Itens.Quantidade);
                    }
                }
                else
                {
                    LerArquivoItens(oForm, OsArquivo);
                    Itens.ClearList();
                    Itens.OrdemServico = OsArquivo.ToString();
                    Itens.Item = "";
                    Itens.DescricaoItem = "";
                    Itens.Quantidade = "";
                    for (int a = 0; a < DtItens.Rows.Count; a++)
                    {
                        Itens.Item = DtItens.Columns.Item("colCdProd").Cells.Item(a).Value.ToString().Trim();
                        Itens.Quantidade = DtItens.Columns.Item("colQtdApn").Cells.Item(a).Value.ToString().Trim();
                        Itens.DescricaoItem = DtItens.Columns.Item("colDesc").Cells.Item(a).Value.ToString().Trim();
                        Itens.AddItens();
                    }
                    Itens.AddDictionary();
                }
                DtItensOs = DtItens;
            }
            MatrizItemOs.LoadFromDataSource();
        }

        /// <summary>
        /// Codes of 10 or more characters are looked up by the collector code field and give 0 when
        /// not found. Anything else must be a numeric call id.
        /// </summary>
        public int LocalizaOS(string NumeroOrdemServico)
        {
            int OrdemId = 0;
            Recordset qOs = ((Recordset)(B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset)));
            if (NumeroOrdemServico.Trim().Length >= 10)
            {
                qOs.DoQuery("SELECT callID FROM OSCL WHERE U_SBZ_CodChamColetor = '" + NumeroOrdemServico.Trim().Replace("'", "''") + "'");
                // Reads callID from the first returned row, so when several calls share the
                // collector code, the first one returned is used.
                if (!string.IsNullOrEmpty(qOs.Fields.Item("callID").Value.ToString()))
                {
                    OrdemId = int.Parse(qOs.Fields.Item("callID").Value.ToString());
                }
                else
                {
                    OrdemId = 0;
                }
            }
            else
            {
                // Shorter codes are returned as parsed, without checking that the call exists:
                // 4521 gives 4521, and a code with letters throws FormatException.
                OrdemId = int.Parse(NumeroOrdemServico);
            }
            return OrdemId;
        }

        /// <summary>
        /// Returns true when the call's U_SBZ_TpItem is S. A NULL value counts as N, and an id with
        /// no call row gives false.
        /// </summary>
        public bool VerificaSePossuiItensServico(int callID)
        {
            bool Possui = false;
            Recordset qOs = ((Recordset)(B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset)));
            qOs.DoQuery("SELECT * FROM OSCL WHERE CallId=" + callID.ToString() + " AND ISNULL(U_SBZ_TpItem,'N') = 'S'");
            if (qOs.RecordCount > 0)
                Possui = true;
            return Possui;
        }
    }
}
