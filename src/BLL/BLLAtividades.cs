/*
 * Creates closed note activities in SAP Business One through the DI API Contacts object. Both
 * CriarAtividades overloads set the same defaults: handler from RetornaUsuarioControle, zero
 * duration, no reminder, normal priority, closed. They then choose the notes text and the
 * U_SBZ_Coletor code from the tp_Os value, optionally chain to a previous activity, call Add and
 * return the new key. The first overload can put an order number in Details for corrective orders.
 * The second links the activity to a stock transfer, delivery or service call document. A failed
 * Add throws with the company's last error text.
 */
namespace IntegracaoSync.BLL
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.IO;
    using global::System.Text;
    using global::IntegracaoSync.DAL;
    using global::System.Windows.Forms;
    using global::System.Runtime.InteropServices;

    class BLLAtividades
    {
        /// <summary>
        /// Returns the new activity's key. An AtividadeAnterior of 0 means no chaining; any other
        /// value is set as the previous activity.
        /// </summary>
        public int CriarAtividades(string ServiceCall, DALOrdemServico.tp_Os TpActivity, string CardCode, int AtividadeAnterior, string NumeroOSColetor)
        {
            // A new business object is obtained on every call, so no field values carry over
            // between activities.
            SAPbobsCOM.Contacts SAPActivities = (SAPbobsCOM.Contacts)B1WizardBase.B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oContacts);
            SAPActivities.Activity = SAPbobsCOM.BoActivities.cn_Note;
            // The handler comes from the automation configuration, so every activity created here
            // is assigned to that same user.
            SAPActivities.HandledBy = new DALConfiguracaoAutomacao().RetornaUsuarioControle();
            SAPActivities.CardCode = CardCode;
            SAPActivities.Duration = 0;
            SAPActivities.DurationType = SAPbobsCOM.BoDurations.du_Days;
            SAPActivities.Reminder = SAPbobsCOM.BoYesNoEnum.tNO;
            SAPActivities.ReminderPeriod = 0;
            SAPActivities.ReminderType = SAPbobsCOM.BoDurations.du_Days;
            SAPActivities.Priority = SAPbobsCOM.BoMsgPriorities.pr_Normal;
            SAPActivities.Location = -1;
            SAPActivities.Closed = SAPbobsCOM.BoYesNoEnum.tYES;

            // Each case sets the note text and a short code in U_SBZ_Coletor; for example, Remessa
            // gives "Remessa gerada" and "REME". Any other tp_Os value falls to default and leaves
            // both unset.
            switch (TpActivity)
            {
                case DALOrdemServico.tp_Os.Separacao:
                    SAPActivities.Notes = "Separação gerada";
                    SAPActivities.UserFields.Fields.Item("U_SBZ_Coletor").Value = "SEPA";
                    break;
                case DALOrdemServico.tp_Os.Trabalho:
                    SAPActivities.Notes = "Trabalho gerado";
                    SAPActivities.UserFields.Fields.Item("U_SBZ_Coletor").Value = "TRAB";
                    break;
                case DALOrdemServico.tp_Os.Transferencia:
                    SAPActivities.Notes = "Transferência gerada";
                    SAPActivities.UserFields.Fields.Item("U_SBZ_Coletor").Value = "TRANSF";
                    break;
                case DALOrdemServico.tp_Os.Remessa:
                    SAPActivities.Notes = "Remessa gerada";
                    SAPActivities.UserFields.Fields.Item("U_SBZ_Coletor").Value = "REME";
                    break;
                // This is the only case that turns the reminder on; its other assignments repeat
                // the defaults set above.
                case DALOrdemServico.tp_Os.Esboco_Alerta:
                    SAPActivities.Notes = "Esboço de remessa gerado";
                    SAPActivities.UserFields.Fields.Item("U_SBZ_Coletor").Value = "ESBO";
                    SAPActivities.DurationType = SAPbobsCOM.BoDurations.du_Days;
                    SAPActivities.Reminder = SAPbobsCOM.BoYesNoEnum.tYES;
                    SAPActivities.ReminderPeriod = 0;
                    SAPActivities.ReminderType = SAPbobsCOM.BoDurations.du_Days;
                    SAPActivities.Priority = SAPbobsCOM.BoMsgPriorities.pr_Normal;
                    SAPActivities.Location = -1;
                    SAPActivities.Closed = SAPbobsCOM.BoYesNoEnum.tYES;
                    break;
                case DALOrdemServico.tp_Os.Corretiva:
                    SAPActivities.Notes = "OS corretiva gerada";
                    SAPActivities.UserFields.Fields.Item("U_SBZ_Coletor").Value = "CORR";
                    // NumeroOSColetor must not be null, because Trim runs before the check. A
                    // blank or whitespace value such as "  " falls back to ServiceCall, so Details
                    // always holds one of the two numbers.
                    if (!String.IsNullOrEmpty(NumeroOSColetor.Trim()))
                        SAPActivities.Details = NumeroOSColetor;
                    else
                        SAPActivities.Details = ServiceCall;
                    break;
                default:
                    break;
            }

            if (AtividadeAnterior != 0)
            {
                SAPActivities.PreviousActivity = AtividadeAnterior;
            }
            // Add returns 0 on success. Any other code becomes an exception carrying
            // GetLastErrorDescription, so callers never see a raw error code.
            int retCode = SAPActivities.Add();
            if (retCode != 0)
            {
                throw new Exception(B1WizardBase.B1Connections.diCompany.GetLastErrorDescription());
            }
            else
            {
                SAPActivities = null;
                // GetNewObjectKey returns the key as text, and int.Parse converts it; for example,
                // "1532" becomes 1532.
                return int.Parse(B1WizardBase.B1Connections.diCompany.GetNewObjectKey());
            }
        }
        //Para inserir relacionamento deve passar o número do documento e o tipo (type - sbobject)
        public int CriarAtividades(string ServiceCall, DALOrdemServico.tp_Os TpActivity, string CardCode, int AtividadeAnterior, SAPbobsCOM.BoObjectTypes DocType, string DocKey)
        {
            // Uses the same defaults as the other overload. The difference is that three cases can
            // attach a linked document and Details is never set.
            SAPbobsCOM.Contacts SAPActivities = (SAPbobsCOM.Contacts)B1WizardBase.B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oContacts);
            SAPActivities.Activity = SAPbobsCOM.BoActivities.cn_Note;
            SAPActivities.HandledBy = new DALConfiguracaoAutomacao().RetornaUsuarioControle();
            SAPActivities.CardCode = CardCode;
            SAPActivities.Duration = 0;
            SAPActivities.DurationType = SAPbobsCOM.BoDurations.du_Days;
            SAPActivities.Reminder = SAPbobsCOM.BoYesNoEnum.tNO;
            SAPActivities.ReminderPeriod = 0;
            SAPActivities.ReminderType = SAPbobsCOM.BoDurations.du_Days;
            SAPActivities.Priority = SAPbobsCOM.BoMsgPriorities.pr_Normal;
            SAPActivities.Location = -1;
            SAPActivities.Closed = SAPbobsCOM.BoYesNoEnum.tYES;

            switch (TpActivity)
            {
                case DALOrdemServico.tp_Os.Separacao:
                    SAPActivities.Notes = "Separação gerada";
                    SAPActivities.UserFields.Fields.Item("U_SBZ_Coletor").Value = "SEPA";
                    break;
                case DALOrdemServico.tp_Os.Trabalho:
                    SAPActivities.Notes = "Trabalho gerado";
                    SAPActivities.UserFields.Fields.Item("U_SBZ_Coletor").Value = "TRAB";
                    break;
                case DALOrdemServico.tp_Os.Transferencia:
                    SAPActivities.Notes = "Transferência gerada";
                    SAPActivities.UserFields.Fields.Item("U_SBZ_Coletor").Value = "TRANSF";
                    // The link is set only when DocKey is non-empty. DocType is cast to its
                    // integer object code, and DocEntry comes from RetornaDocNum given the stock
                    // transfer table OWTR with the DocNum and DocEntry column names.
                    if (!String.IsNullOrEmpty(DocKey))
                    {
                        SAPActivities.DocType = (int)DocType;
                        SAPActivities.DocEntry = new DALFuncoes().RetornaDocNum("OWTR", "DocNum", "DocEntry", DocKey);
                    }
                    break;
                case DALOrdemServico.tp_Os.Remessa:
                    SAPActivities.Notes = "Remessa gerada";
                    SAPActivities.UserFields.Fields.Item("U_SBZ_Coletor").Value = "REME";
                    if (!String.IsNullOrEmpty(DocKey))
                    {
                        SAPActivities.DocType = (int)DocType;
                        // Follows the same pattern against the delivery table ODLN.
                        SAPActivities.DocEntry = new DALFuncoes().RetornaDocNum("ODLN", "DocNum", "DocEntry", DocKey);
                    }
                    break;
                // As in the first overload, Esboço, Separação and Trabalho never link a document,
                // even when DocKey is given.
                case DALOrdemServico.tp_Os.Esboco_Alerta:
                    SAPActivities.Notes = "Esboço de remessa gerado";
                    SAPActivities.UserFields.Fields.Item("U_SBZ_Coletor").Value = "ESBO";
                    SAPActivities.DurationType = SAPbobsCOM.BoDurations.du_Days;
                    SAPActivities.Reminder = SAPbobsCOM.BoYesNoEnum.tYES;
                    SAPActivities.ReminderPeriod = 0;
                    SAPActivities.ReminderType = SAPbobsCOM.BoDurations.du_Days;
                    SAPActivities.Priority = SAPbobsCOM.BoMsgPriorities.pr_Normal;
                    SAPActivities.Location = -1;
                    SAPActivities.Closed = SAPbobsCOM.BoYesNoEnum.tYES;
                    break;
                case DALOrdemServico.tp_Os.Corretiva:
                    SAPActivities.Notes = "OS corretiva gerada";
                    SAPActivities.UserFields.Fields.Item("U_SBZ_Coletor").Value = "CORR";
                    if (!String.IsNullOrEmpty(DocKey))
                    {
                        SAPActivities.DocType = (int)DocType;
                        // For service calls, callId is passed as both column names to
                        // RetornaDocNum on OSCL.
                        SAPActivities.DocEntry = new DALFuncoes().RetornaDocNum("OSCL", "callId", "callId", DocKey);
                    }
                    break;
                default:
                    break;
            }

            if (AtividadeAnterior != 0)
            {
                SAPActivities.PreviousActivity = AtividadeAnterior;
            }
            // Follows the same error contract as the first overload: a non-zero code throws, and
            // success returns the parsed new key.
            int retCode = SAPActivities.Add();
            if (retCode != 0)
            {
                throw new Exception(B1WizardBase.B1Connections.diCompany.GetLastErrorDescription());
            }
            else
            {
                return int.Parse(B1WizardBase.B1Connections.diCompany.GetNewObjectKey());
            }
        }
    }
}
