/*
 * Updates SAP Business One service calls through the DI API, and creates them too. Each update
 * loads a call, adds an activity line whose code comes from BLLAtividades.CriarAtividades, sets
 * user fields and saves with Update. The two batch methods read call ids from a DALOrdemServico
 * recordset and run every update inside one company transaction, so a single failure rolls back
 * the whole batch. The single-call overloads take work dates and times from one row of a UI
 * DataTable and run without a transaction. GerarOrdemServico builds a new call from an equipment
 * card, and AtribuirDespesas attaches delivery documents as expense lines and then drives the form
 * into find mode. All methods share the connection in B1WizardBase.B1Connections.diCompany.
 */
using System;
using System.Data;
using global::IntegracaoSync.DAL;
using SAPbobsCOM;
using System.Windows.Forms;
using SPBZ_Functions;


namespace IntegracaoSync.BLL
{
    /// <summary>
    /// Holds no state of its own; each method gets its own DI objects from the shared company
    /// connection.
    /// </summary>
    class BLLOrdemServico
    {
        /// <summary>
        /// Handles every row returned by RetornaOs(TpOs). The recordset is read before the
        /// transaction starts, and a failure on any row rolls back the updates already made to
        /// earlier calls.
        /// </summary>
        public void AtualizaOS(DALOrdemServico.tp_Os TpOs)
        {
            Recordset recordSetR = new DALOrdemServico().RetornaOs(TpOs);
            //Criar atividades nas OS caso o cliente tenha a configuração.
            BLLAtividades bclAtividade = new BLLAtividades();


            // One ServiceCalls object is reused for every row; GetByKey reloads it on each pass,
            // so values from the previous call don't carry over.
            ServiceCalls OS = ((ServiceCalls)(B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.oServiceCalls)));
            int activityCode = 0;

            try
            {



                // Started inside the try so the catch can roll back. Anything that fails above the
                // try is not caught here and leaves no transaction open.
                B1WizardBase.B1Connections.diCompany.StartTransaction();

                while (!recordSetR.EoF)
                {

                    // CallId must be numeric, or int.Parse throws and the batch rolls back. Rows
                    // whose call can't be found are skipped without error.
                    if (OS.GetByKey(int.Parse(recordSetR.Fields.Item("CallId").Value.ToString().Trim())))
                    {
                        int ret_val;

                        // Reset on each row so that one call's last activity code is not passed to
                        // CriarAtividades for the next call.
                        activityCode = 0;
                        OS.Activities.SetCurrentLine(OS.Activities.Count - 1);
                        if (OS.Activities.ActivityCode != 0)
                        {
                            activityCode = OS.Activities.ActivityCode;
                            OS.Activities.Add();
                            OS.Activities.SetCurrentLine(OS.Activities.Count - 1);
                        }

                        // The code returned by CriarAtividades is written to the current line. The
                        // call id is passed as text, together with the type, the customer and the
                        // previous activity code.
                        OS.Activities.ActivityCode = bclAtividade.CriarAtividades(OS.ServiceCallID.ToString(), TpOs, OS.CustomerCode, activityCode, "");

                        // Update returns 0 on success; any other value becomes an exception
                        // carrying the DI last error text, which sends control to the rollback.
                        ret_val = OS.Update();

                        // check for errors in the process 
                        if (ret_val != 0)
                        {
                            throw new Exception(string.Format("Erro atualizando a OS {0}. Detalhes: {1}", OS.ServiceCallID.ToString(), B1WizardBase.B1Connections.diCompany.GetLastErrorDescription()));
                        }
                    }
                    recordSetR.MoveNext();
                }

                // Commits only if the transaction is still open after the loop.
                if (B1WizardBase.B1Connections.diCompany.InTransaction)
                    B1WizardBase.B1Connections.diCompany.EndTransaction(BoWfTransOpt.wf_Commit);
            }
            catch (Exception erro)
            {
                // Rolls back only when a transaction is open, for example when StartTransaction
                // itself threw.
                if (B1WizardBase.B1Connections.diCompany.InTransaction)
                    B1WizardBase.B1Connections.diCompany.EndTransaction(BoWfTransOpt.wf_RollBack);

                // The caller gets a plain Exception with only the original message; the original
                // type and stack trace are dropped.
                throw new Exception(erro.Message);
            }            
        }

        /// <summary>
        /// Same batch loop and transaction rules as the first AtualizaOS, run over
        /// RetornaOsServico. Every call is treated as Separacao and also gets today's date in
        /// U_SBZ_DtSep and "S" in U_SBZ_TpItem.
        /// </summary>
        public void AtualizaOSItensServico()
        {
            Recordset recordSetR = new DALOrdemServico().RetornaOsServico();
            //Criar atividades nas OS caso o cliente tenha a configuração.
            BLLAtividades bclAtividade = new BLLAtividades();


            ServiceCalls OS = ((ServiceCalls)(B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.oServiceCalls)));
            int activityCode = 0;

            try
            {

                B1WizardBase.B1Connections.diCompany.StartTransaction();

                while (!recordSetR.EoF)
                {

                    if (OS.GetByKey(int.Parse(recordSetR.Fields.Item("CallId").Value.ToString().Trim())))
                    {
                        int ret_val;

                        activityCode = 0;
                        OS.Activities.SetCurrentLine(OS.Activities.Count - 1);
                        if (OS.Activities.ActivityCode != 0)
                        {
                            activityCode = OS.Activities.ActivityCode;
                            OS.Activities.Add();
                            OS.Activities.SetCurrentLine(OS.Activities.Count - 1);

                        }

                        // The type is fixed here, whatever the query returned, so CriarAtividades
                        // always gets Separacao.
                        DALOrdemServico.tp_Os TpOs = DALOrdemServico.tp_Os.Separacao;
                        OS.Activities.ActivityCode = bclAtividade.CriarAtividades(OS.ServiceCallID.ToString(), TpOs, OS.CustomerCode, activityCode, "");

                        //Atualiza as datas e tipo de OS
                        OS.UserFields.Fields.Item("U_SBZ_DtSep").Value = DateTime.Today.ToShortDateString();
                        // The date written just above uses the current culture's short date
                        // format, not the fixed dd/MM/yyyy used by the single-call overloads.
                        OS.UserFields.Fields.Item("U_SBZ_TpItem").Value = "S";                       

                        ret_val = OS.Update();

                        // check for errors in the process 
                        if (ret_val != 0)
                        {
                            // The message takes the id from the recordset's CallId column, which
                            // is the key GetByKey loaded.
                            throw new Exception(string.Format("Erro atualizando a OS {0}. Detalhes: {1}", recordSetR.Fields.Item("CallId").Value.ToString().Trim(), B1WizardBase.B1Connections.diCompany.GetLastErrorDescription()));
                        }
                    }
                    recordSetR.MoveNext();
                }

                if (B1WizardBase.B1Connections.diCompany.InTransaction)
                    B1WizardBase.B1Connections.diCompany.EndTransaction(BoWfTransOpt.wf_Commit);
            }
            catch (Exception erro)
            {
                if (B1WizardBase.B1Connections.diCompany.InTransaction)
                    B1WizardBase.B1Connections.diCompany.EndTransaction(BoWfTransOpt.wf_RollBack);

                throw new Exception(erro.Message);
            }
        }

        /// <summary>
        /// Updates one call with no transaction. If the call is not found, nothing is written and
        /// no error is raised. Activity creation and field updates depend on TpOs. pTecnico, when
        /// given, sets the technician and mechanic name. lAtualizaHorimetroRevisao copies the
        /// hour-meter reading into U_hor_rev.
        /// </summary>
        public void AtualizaOS(int ServiceCallId, DALOrdemServico.tp_Os TpOs, BoObjectTypes DocType, string DocKey, SAPbouiCOM.DataTable DtOs, int Row, string Details, string pTecnico,bool lAtualizaHorimetroRevisao)
        {            
            //Criar atividades nas OS caso o cliente tenha a configuração.
            BLLAtividades bclAtividade = new BLLAtividades();
            ServiceCalls OS = ((ServiceCalls)(B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.oServiceCalls)));
            try
            {

                if (OS.GetByKey(ServiceCallId))
                {
                    int ret_val;

                    int activityCode = 0;
                    // Same last-line rule as the batch methods: an empty last line is reused,
                    // otherwise its code is kept and a new line is appended.
                    OS.Activities.SetCurrentLine(OS.Activities.Count - 1);
                    if (OS.Activities.ActivityCode != 0)
                    {
                        activityCode = OS.Activities.ActivityCode;
                        OS.Activities.Add();
                        OS.Activities.SetCurrentLine(OS.Activities.Count - 1);
                        
                    }

                    // Chooses how CriarAtividades is called. Remessa passes the call id. Corretiva
                    // passes Details as the first argument and also stamps U_SBZ_DtSep. Every
                    // other type uses the overload that takes DocType and DocKey.
                    switch (TpOs)
                    {
                        case DALOrdemServico.tp_Os.Remessa:
                            OS.Activities.ActivityCode = bclAtividade.CriarAtividades(OS.ServiceCallID.ToString(), TpOs, OS.CustomerCode, activityCode, "");
                            break;
                        case DALOrdemServico.tp_Os.Corretiva:
                            OS.Activities.ActivityCode = bclAtividade.CriarAtividades(Details, TpOs, OS.CustomerCode, activityCode, "");

                            // colDtExec is parsed with the current culture and stored as
                            // dd/MM/yyyy; text that cannot be parsed throws FormatException.
                            OS.UserFields.Fields.Item("U_SBZ_DtSep").Value = DateTime.Parse(DtOs.Columns.Item("colDtExec").Cells.Item(Row).Value.ToString().Trim()).ToString("dd/MM/yyyy");
                            break;
                        default:
                            OS.Activities.ActivityCode = bclAtividade.CriarAtividades(OS.ServiceCallID.ToString(), TpOs, OS.CustomerCode, activityCode, DocType, DocKey);
                            break;
                    }

                    // Only Separacao and Remessa set fields here. Corretiva and the other types
                    // are left unchanged by this switch.
                    switch (TpOs)
                    {
                        case DALOrdemServico.tp_Os.Separacao:
                            OS.UserFields.Fields.Item("U_SBZ_DtSep").Value = DateTime.Today.ToShortDateString();                   
                            break;
                        case DALOrdemServico.tp_Os.Remessa:
                            OS.UserFields.Fields.Item("U_SBZ_DtIniTrab").Value = DateTime.Parse(DtOs.Columns.Item("colDtExec").Cells.Item(Row).Value.ToString().Trim()).ToString("dd/MM/yyyy");
                            OS.UserFields.Fields.Item("U_SBZ_HrIniTrab").Value = DtOs.Columns.Item("colHrIni").Cells.Item(Row).Value.ToString().Trim();
                            OS.UserFields.Fields.Item("U_SBZ_DtFinTrab").Value = DateTime.Parse(DtOs.Columns.Item("colDtFin").Cells.Item(Row).Value.ToString().Trim()).ToString("dd/MM/yyyy");
                            OS.UserFields.Fields.Item("U_SBZ_HrFinTrab").Value = DtOs.Columns.Item("colHrFin").Cells.Item(Row).Value.ToString().Trim();
                            OS.UserFields.Fields.Item("U_SBZ_TmPau").Value = DtOs.Columns.Item("colPau").Cells.Item(Row).Value.ToString().Trim();

                            // Start and end are built from the first 10 characters of the date
                            // cell, a space, the hour cell and ":00". An hour like "08:30"
                            // therefore becomes "08:30:00". A date cell shorter than 10 characters
                            // makes Substring throw.
                            DateTime dtInicio = DateTime.Parse(DtOs.Columns.Item("colDtExec").Cells.Item(Row).Value.ToString().Trim().Substring(0, 10) + " " + DtOs.Columns.Item("colHrIni").Cells.Item(Row).Value.ToString().Trim() + ":00");
                            double dTempPausa = double.Parse(DtOs.Columns.Item("colPau").Cells.Item(Row).Value.ToString().Trim());
                            DateTime dtFim = DateTime.Parse(DtOs.Columns.Item("colDtFin").Cells.Item(Row).Value.ToString().Trim().Substring(0, 10) + " " + DtOs.Columns.Item("colHrFin").Cells.Item(Row).Value.ToString().Trim() + ":00");

                            TimeSpan duracao= dtFim.Subtract(dtInicio);

                            // Elapsed minutes minus the pause from colPau, which is treated as
                            // minutes. For example, 08:00 to 12:30 on the same day with a pause of
                            // 30 gives 270 − 30 = 240. An end before the start gives a negative
                            // total.
                            double total = duracao.TotalMinutes - dTempPausa;
                            
                            // Written with the current culture's ToString, so fractional minutes
                            // carry the local decimal separator. The hours-and-minutes text below
                            // comes from the same total.
                            OS.UserFields.Fields.Item("U_SBZ_TempTot").Value = total.ToString();
                            OS.UserFields.Fields.Item("U_SBZ_TempTotHor").Value = TempoTotalEmHoras(total);  
                            

                            break;
                    }

                    //Qdo houver técnico, captura o nome do mecanico e grava na OS
                    if (!string.IsNullOrEmpty(pTecnico))
                    {
                        // pTecnico must be a whole number, or int.Parse throws and the call is not
                        // updated.
                        OS.TechnicianCode = int.Parse(pTecnico);
                        // U_Mecanico first takes NomeMecanico from the mechanic linked to the
                        // technician. Failing that, it takes the technician's own name, but only
                        // when that technician's U_Mecanico flag is "Y". Otherwise the field keeps
                        // its stored value.
                        Recordset recordSetR = new DALOrdemServico().RetornaMecanicoDoTecnico(OS.TechnicianCode.ToString());
                        if (!recordSetR.EoF)
                        {
                            OS.UserFields.Fields.Item("U_Mecanico").Value = recordSetR.Fields.Item("NomeMecanico").Value.ToString();
                        }
                        else
                        {
                            recordSetR = new DALOrdemServico().RetornaNomeTecnico(OS.TechnicianCode.ToString());
                            if (!recordSetR.EoF)
                            {
                                if (recordSetR.Fields.Item("U_Mecanico").Value.ToString()== "Y")
                                    OS.UserFields.Fields.Item("U_Mecanico").Value = recordSetR.Fields.Item("NomeTecnico").Value.ToString();
                            }                           

                        }
                    }

                    if (lAtualizaHorimetroRevisao)
                    {
                        Recordset recordSetH = (Recordset)(B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.BoRecordset));
                        // Single quotes in the serial number are doubled before it goes into the
                        // SQL text, and a null serial is searched as an empty string.
                        recordSetH.DoQuery("SELECT U_Hor FROM [dbo].[@horimetro] WHERE U_Emp = '" + (OS.InternalSerialNum ?? "").Replace("'", "''") + "'");
                        // When no hour-meter row matches, the order keeps its stored reading.
                        if (!recordSetH.EoF)
                            OS.UserFields.Fields.Item("U_hor_rev").Value = recordSetH.Fields.Item("U_Hor").Value.ToString();

                    }

                    

                    // A nonzero result throws with the DI error text; the catch below only rewraps
                    // the message.
                    ret_val = OS.Update();

                    // check for errors in the process 
                    if (ret_val != 0)
                    {
                        throw new Exception(string.Format("Erro atualizando a OS {0}. Detalhes: {1}", ServiceCallId, B1WizardBase.B1Connections.diCompany.GetLastErrorDescription()));
                    }
                }
            }
            catch (Exception erro)
            {
                throw new Exception(erro.Message);
            }
        }

        /// <summary>
        /// Splits a minute count into whole hours and the remaining minutes, each padded to at
        /// least two digits. For example, 135 gives floor(2.25) = 2 hours and 15 minutes, so
        /// "02:15". Totals of 100 hours or more print more digits. -30 gives floor(-0.5) = -1 hours
        /// and -30 + 60 = 30 minutes, so "-1:30".
        /// </summary>
        public string TempoTotalEmHoras(double pTempo)
        {
            string ret="";

            double dHoras = Math.Floor(pTempo / 60);
            double dMinutos = pTempo - dHoras * 60;

            //Monta a string no formato da variável passada no formulario
            ret = dHoras.ToString().Trim().PadLeft(2, '0') + ":" + dMinutos.ToString().Trim().PadLeft(2, '0');

            return ret;
        }

        /// <summary>
        /// Single-call update without technician or hour-meter handling. The activity is created
        /// with the call's U_SBZ_CodChamColetor value. Only Remessa, Corretiva and Esboco_Alerta
        /// are accepted; any other type throws "Erro interno" before Update.
        /// </summary>
        public void AtualizaOS(int ServiceCallId, DALOrdemServico.tp_Os TpOs, SAPbouiCOM.DataTable DtOs, int Row, string Details)
        {
            //Criar atividades nas OS caso o cliente tenha a configuração.
            BLLAtividades bclAtividade = new BLLAtividades();
            ServiceCalls OS = ((ServiceCalls)(B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.oServiceCalls)));
            try
            {

                if (OS.GetByKey(ServiceCallId))
                {
                    int ret_val;
                    int activityCode = 0;
                    OS.Activities.SetCurrentLine(OS.Activities.Count - 1);
                    if (OS.Activities.ActivityCode != 0)
                    {
                        activityCode = OS.Activities.ActivityCode;
                        OS.Activities.Add();
                        OS.Activities.SetCurrentLine(OS.Activities.Count - 1);

                    }

                    switch (TpOs)
                    {
                        case DALOrdemServico.tp_Os.Remessa:
                            // Same last-argument source for all three accepted types: the
                            // collector call code read from the loaded call's user field.
                            OS.Activities.ActivityCode = bclAtividade.CriarAtividades(OS.ServiceCallID.ToString(), TpOs, OS.CustomerCode, activityCode, OS.UserFields.Fields.Item("U_SBZ_CodChamColetor").Value.ToString());
                            break;
                        case DALOrdemServico.tp_Os.Corretiva:
                            OS.Activities.ActivityCode = bclAtividade.CriarAtividades(Details, TpOs, OS.CustomerCode, activityCode, OS.UserFields.Fields.Item("U_SBZ_CodChamColetor").Value.ToString());

                            OS.UserFields.Fields.Item("U_SBZ_DtSep").Value = DateTime.Parse(DtOs.Columns.Item("colDtExec").Cells.Item(Row).Value.ToString().Trim()).ToString("dd/MM/yyyy");
                            break;
                        case DALOrdemServico.tp_Os.Esboco_Alerta:
                            OS.Activities.ActivityCode = bclAtividade.CriarAtividades(OS.ServiceCallID.ToString(), TpOs, OS.CustomerCode, activityCode, OS.UserFields.Fields.Item("U_SBZ_CodChamColetor").Value.ToString());
                            break;
                        default:
                            throw new Exception("Erro interno");
                    }

                    // Esboco_Alerta shares the Remessa branch, so both store start and end dates
                    // and times, the pause and both total-time fields.
                    switch (TpOs)
                    {
                        case DALOrdemServico.tp_Os.Separacao:
                            OS.UserFields.Fields.Item("U_SBZ_DtSep").Value = DateTime.Today.ToShortDateString();
                            break;
                        case DALOrdemServico.tp_Os.Remessa:
                        case DALOrdemServico.tp_Os.Esboco_Alerta:
                            OS.UserFields.Fields.Item("U_SBZ_DtIniTrab").Value = DateTime.Parse(DtOs.Columns.Item("colDtExec").Cells.Item(Row).Value.ToString().Trim()).ToString("dd/MM/yyyy");
                            OS.UserFields.Fields.Item("U_SBZ_HrIniTrab").Value = DtOs.Columns.Item("colHrIni").Cells.Item(Row).Value.ToString().Trim();
                            OS.UserFields.Fields.Item("U_SBZ_DtFinTrab").Value = DateTime.Parse(DtOs.Columns.Item("colDtFin").Cells.Item(Row).Value.ToString().Trim()).ToString("dd/MM/yyyy");
                            OS.UserFields.Fields.Item("U_SBZ_HrFinTrab").Value = DtOs.Columns.Item("colHrFin").Cells.Item(Row).Value.ToString().Trim();
                            OS.UserFields.Fields.Item("U_SBZ_TmPau").Value = DtOs.Columns.Item("colPau").Cells.Item(Row).Value.ToString().Trim();

                            DateTime dtInicio = DateTime.Parse(DtOs.Columns.Item("colDtExec").Cells.Item(Row).Value.ToString().Trim().Substring(0, 10) + " " + DtOs.Columns.Item("colHrIni").Cells.Item(Row).Value.ToString().Trim() + ":00");
                            double dTempPausa = double.Parse(DtOs.Columns.Item("colPau").Cells.Item(Row).Value.ToString().Trim());
                            DateTime dtFim = DateTime.Parse(DtOs.Columns.Item("colDtFin").Cells.Item(Row).Value.ToString().Trim().Substring(0, 10) + " " + DtOs.Columns.Item("colHrFin").Cells.Item(Row).Value.ToString().Trim() + ":00");

                            TimeSpan duracao = dtFim.Subtract(dtInicio);

                            double total = duracao.TotalMinutes - dTempPausa;

                            OS.UserFields.Fields.Item("U_SBZ_TempTot").Value = total.ToString();
                                                        // Same total as in the other overload: elapsed
                                                        // minutes minus pause, then TempoTotalEmHoras for
                                                        // the hh:mm text.
                                                        OS.UserFields.Fields.Item("U_SBZ_TempTotHor").Value = TempoTotalEmHoras(total);  

                            break;
                    }

                    ret_val = OS.Update();

                    // check for errors in the process 
                    if (ret_val != 0)
                    {
                        throw new Exception(string.Format("Erro atualizando a OS {0}. Detalhes: {1}", ServiceCallId, B1WizardBase.B1Connections.diCompany.GetLastErrorDescription()));
                    }
                }
            }
            catch (Exception erro)
            {
                throw new Exception(erro.Message);
            }
        }

        /// <summary>
        /// Creates a new call for the machine in row 0 of the DtHorOs table. It copies customer,
        /// item and serial numbers from that machine's equipment card and sets technician, mechanic
        /// name, collector number and problem type. Returns the new call key, or "" when the key is
        /// empty or "0". A failed Add throws.
        /// </summary>
        public string GerarOrdemServico(int i, SAPbouiCOM.Form oForm, string TpOs, string pTecnico, string pNumeroOsColetor)
        {
            int retVal;

            Documents document = (Documents)(B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.oDeliveryNotes));//Atribui a variável o objeto de Entrega

            ServiceCalls _ServiceCalls = ((ServiceCalls)(B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.oServiceCalls)));

            CustomerEquipmentCards _CustomerEquipmentCards = ((CustomerEquipmentCards)(B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.oCustomerEquipmentCards)));

            SAPbouiCOM.DataTable dtbHorimetroOs = oForm.DataSources.DataTables.Item("DtHorOs");

            SAPbouiCOM.Matrix matrixHorimetroOS = (SAPbouiCOM.Matrix)(oForm.Items.Item("mtxHorOs")).Specific;

            DALConfiguracaoAutomacao bclConfiguracaoAutomacao = new DALConfiguracaoAutomacao();
            DALDepositos bclDepositos = new DALDepositos();
            DALCartaoEquipamento bclCartaoEquipamento = new DALCartaoEquipamento();
            DALOrdemServico bclOrdemSevico = new DALOrdemServico();

            //Descarrega os dados da matrix no DT presente no DBDataSource
            matrixHorimetroOS.FlushToDataSource();

            //Retorna o código da máquina para criação
            string codigoMaquina;
            // The matrix was flushed to its data source just above, so row 0 holds what the user
            // typed. Any error reading the cell, such as an empty table, is reported as "Maquina
            // não encontrada".
            try
            {
                codigoMaquina = dtbHorimetroOs.Columns.Item("colMaq").Cells.Item(0).Value.ToString().Trim();
            }
            catch
            {
                throw new Exception("Maquina não encontrada");

            }            

            // The card key comes from the machine code through DALCartaoEquipamento. The fields
            // copied next come from whatever card GetByKey loaded.
            _CustomerEquipmentCards.GetByKey(bclCartaoEquipamento.RetornaCartaoEquipamento(codigoMaquina));

            _ServiceCalls.CustomerCode = _CustomerEquipmentCards.CustomerCode;
            _ServiceCalls.ItemCode = _CustomerEquipmentCards.ItemCode;
            _ServiceCalls.InternalSerialNum = _CustomerEquipmentCards.InternalSerialNum;
            _ServiceCalls.ManufacturerSerialNum = _CustomerEquipmentCards.ManufacturerSerialNum;
            _ServiceCalls.Subject = "Manutenção corretiva";

            // pNumeroOsColetor must not be null, since Trim is called on it; blank text leaves the
            // collector field unset.
            if (pNumeroOsColetor.Trim() != "")
            {
                _ServiceCalls.UserFields.Fields.Item("U_SBZ_CodChamColetor").Value = pNumeroOsColetor;
            }

            //Qdo pTecnico estiver vazio, pega o técnico do cadastro do equipamento
            if (string.IsNullOrEmpty(pTecnico))
            {
                // With no technician passed in, the card's default technician is required; a value
                // of 0 means none is set, and the call is not created.
                if (_CustomerEquipmentCards.DefaultTechnician == 0)
                    throw new Exception("Técnico padrão não definido");
                _ServiceCalls.TechnicianCode = _CustomerEquipmentCards.DefaultTechnician;
            }
            else
            {
                //Seta o mecanico de acordo com o que foi informado na variável pTecnico
                _ServiceCalls.TechnicianCode = int.Parse(pTecnico);
            }

            // Same mechanic lookup as in AtualizaOS: the linked mechanic's name first, else the
            // technician's name when its U_Mecanico flag is "Y".
            Recordset recordSetR = new DALOrdemServico().RetornaMecanicoDoTecnico(_ServiceCalls.TechnicianCode.ToString());
            if (!recordSetR.EoF)
            {
                _ServiceCalls.UserFields.Fields.Item("U_Mecanico").Value = recordSetR.Fields.Item("NomeMecanico").Value.ToString();
            }
            else
            {
                recordSetR = new DALOrdemServico().RetornaNomeTecnico(_ServiceCalls.TechnicianCode.ToString());
                if (!recordSetR.EoF)
                {
                    if (recordSetR.Fields.Item("U_Mecanico").Value.ToString() == "Y")
                        _ServiceCalls.UserFields.Fields.Item("U_Mecanico").Value = recordSetR.Fields.Item("NomeTecnico").Value.ToString();
                }

            }

            //Iguala os tipos de OS
            switch (TpOs)
            {
                // The type text is matched exactly, case included, to fixed ProblemType codes 3, 5
                // and 7. Any other text leaves ProblemType unset.
                case "CORRETIVA":
                    _ServiceCalls.ProblemType = 3;
                    break;

                case "PREVENTIVA VISUAL":
                    _ServiceCalls.ProblemType = 5;
                    break;

                case "TROCA DE PNEU":
                    _ServiceCalls.ProblemType = 7;
                    break;
            }

            // A nonzero result throws with the DI last error text, so no key is returned.
            retVal = _ServiceCalls.Add();

            if (retVal != 0)
            {
                throw new Exception(B1WizardBase.B1Connections.diCompany.GetLastErrorDescription());

            }
            else
            {
                // GetNewObjectKey returns the id of the call just added.
                if (B1WizardBase.B1Connections.diCompany.GetNewObjectKey() == "" || B1WizardBase.B1Connections.diCompany.GetNewObjectKey() == "0")
                {
                    return "";
                }
                else
                    return B1WizardBase.B1Connections.diCompany.GetNewObjectKey();
            }
           
        }

        /// <summary>
        /// Adds every delivery from RetornaEntregas as an expense line on the call. It runs only
        /// when the form is in OK mode, so unsaved edits are not mixed in. Results are shown on the
        /// status bar, and errors from Update are not thrown to the caller.
        /// </summary>
        public void AtribuirDespesas(int ServiceCallId, SAPbouiCOM.Form oForm)
        {
            if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE)
            {
                B1WizardBase.B1Connections.theAppl.StatusBar.SetText("Finalize as alterações do formulario",// message to show 
                   SAPbouiCOM.BoMessageTime.bmt_Short,   // Message Dureation
                   SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                return;
            }
            int retVal;

            // The deliveries are queried before the call is loaded.
            Recordset recordSetR = new DALOrdemServico().RetornaEntregas(ServiceCallId);

            ServiceCalls _ServiceCalls = (ServiceCalls)(B1WizardBase.B1Connections.diCompany.GetBusinessObject(BoObjectTypes.oServiceCalls));

            if (_ServiceCalls.GetByKey(ServiceCallId))
            {
                // Each delivery from RetornaEntregas is added as an expense line; the order is
                // updated even when none are found or the call is not found. A last line that
                // already holds a document is kept and a new line is appended after it.
                _ServiceCalls.Expenses.SetCurrentLine(_ServiceCalls.Expenses.Count - 1);
                if (_ServiceCalls.Expenses.DocEntry != 0)
                    _ServiceCalls.Expenses.Add();
                while (!recordSetR.EoF)
                {
                    // Each row fills the current line, and the Add that follows appends a fresh
                    // line for the next row. DocEntry and DocNum must be numeric, or int.Parse
                    // throws.
                    _ServiceCalls.Expenses.DocEntry = int.Parse(recordSetR.Fields.Item("DocEntry").Value.ToString().Trim());
                    _ServiceCalls.Expenses.DocumentNumber = int.Parse(recordSetR.Fields.Item("DocNum").Value.ToString().Trim());
                    _ServiceCalls.Expenses.DocumentType = BoSvcEpxDocTypes.sedt_Delivery;
                    _ServiceCalls.Expenses.Add();

                    recordSetR.MoveNext();
                }
            }

            retVal = _ServiceCalls.Update();

            // A failed update is only reported on the status bar; the form is left as it is.
            if (retVal != 0)
            {
                B1WizardBase.B1Connections.theAppl.StatusBar.SetText(string.Format("Erro atualizando a OS {0}. Detalhes: {1}", ServiceCallId, B1WizardBase.B1Connections.diCompany.GetLastErrorDescription()),// message to show 
                    SAPbouiCOM.BoMessageTime.bmt_Short,   // Message Dureation
                    SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
            else
            {
                B1WizardBase.B1Connections.theAppl.StatusBar.SetText("Despesas atribuídas",// message to show 
                       SAPbouiCOM.BoMessageTime.bmt_Short,   // Message Dureation
                       SAPbouiCOM.BoStatusBarMessageType.smt_Success);

                // After success the form goes to find mode, item 12 receives the call id and item
                // 9 is clicked.
                oForm.Mode = SAPbouiCOM.BoFormMode.fm_FIND_MODE;
                ((SAPbouiCOM.EditText)oForm.Items.Item("12").Specific).Value = ServiceCallId.ToString().Trim();
                oForm.Items.Item("9").Click();            
            }

        }
    }
}
