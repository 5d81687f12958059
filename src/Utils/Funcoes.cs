/*
 * Shared UI and DI helpers for SAP Business One forms. They set auto-managed item behaviour on a
 * form, clear the conditions of a Choose From List, fill a combo box from a query, map a month
 * number to a Portuguese name and store objects in AppDomain data slots. They also check a set of
 * edit texts for usable values and report whether branches are enabled. The database helpers rely
 * on B1Connections.diCompany already being connected.
 */
using System;
using B1WizardBase;

namespace Utils
{
    class Funcoes
    {
        #region // Enumeradores

        public enum fm_Type
        {
            fm_Contrato
        }

        #endregion

        #region // Metodos

        /// <summary>
        /// For fm_Contrato, the listed items are made editable under the mode mask 4, and txtNom is
        /// made non-editable under mask 1. Any item id missing from the form makes Items.Item fail.
        /// </summary>
        public void AutoManaged(fm_Type fm_Type, SAPbouiCOM.Form oForm)
        {
            switch (fm_Type)
            {
                case fm_Type.fm_Contrato:
                    {
                        oForm.Items.Item("txtApr").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 4, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                        oForm.Items.Item("txtDtA").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 4, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                        oForm.Items.Item("txtNum").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 4, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                        oForm.Items.Item("txtCod").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 4, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                        oForm.Items.Item("txtDtC").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 4, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                        oForm.Items.Item("txtVenc").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 4, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                        oForm.Items.Item("txtDtA").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 4, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                        oForm.Items.Item("txtCod").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 4, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                        oForm.Items.Item("txtNom").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                        break;
                    }
            }
        }

        public void SemCondicao(String sNameCFL, SAPbouiCOM.Form form)
        {
            // An empty ConditionsClass replaces whatever conditions the named Choose From List
            // had, so it no longer filters its results.
            SAPbouiCOM.ChooseFromListCollection oCFLs = form.ChooseFromLists;
            SAPbouiCOM.Conditions oCons = new SAPbouiCOM.ConditionsClass();
            SAPbouiCOM.ChooseFromList oCFL = oCFLs.Item(sNameCFL);
            oCFL.SetConditions(oCons);
        }

        public void CarregaCondicaoPgto(SAPbouiCOM.ComboBox oCmb)
        {
            SAPbobsCOM.Recordset rsTmp = (SAPbobsCOM.Recordset)B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            rsTmp.DoQuery("SELECT GroupNum, PymntGroup FROM OCTG");
            // A blank first entry lets the combo show no selection. Existing valid values are not
            // removed first.
            oCmb.ValidValues.Add("", "");
            while (!rsTmp.EoF)
            {
                // Each row becomes one entry, with the trimmed GroupNum as the value and the
                // trimmed PymntGroup as the description.
                oCmb.ValidValues.Add(rsTmp.Fields.Item("GroupNum").Value.ToString().Trim(), rsTmp.Fields.Item("PymntGroup").Value.ToString().Trim());
                rsTmp.MoveNext();
            }
        }

        /// <summary>
        /// Maps 1 to 12 to Portuguese month names; for example, 3 returns "Março", while 0, 13 or
        /// any other value returns an empty string.
        /// </summary>
        public string StringMes(int intMes)
        {
            string sMes = "";
            switch (intMes)
            {
                case 1:
                    sMes = "Janeiro";
                    break;
                case 2:
                    sMes = "Fevereiro";
                    break;
                case 3:
                    sMes = "Março";
                    break;
                case 4:
                    sMes = "Abril";
                    break;
                case 5:
                    sMes = "Maio";
                    break;
                case 6:
                    sMes = "Junho";
                    break;
                case 7:
                    sMes = "Julho";
                    break;
                case 8:
                    sMes = "Agosto";
                    break;
                case 9:
                    sMes = "Setembro";
                    break;
                case 10:
                    sMes = "Outubro";
                    break;
                case 11:
                    sMes = "Novembro";
                    break;
                case 12:
                    sMes = "Dezembro";
                    break;
            }

            return sMes;
        }

        public static void AddToSandBox(object objSource, string strIdentifier)
        {
            // AppDomain data is shared by all code in the current domain, so storing under an
            // identifier that is already used replaces the earlier object.
            System.AppDomain.CurrentDomain.SetData(strIdentifier, objSource);
        }

        public static object GetFromSandBox(string strIdentifier)
        {
            // Returns null when nothing was stored under the identifier.
            return System.AppDomain.CurrentDomain.GetData(strIdentifier);
        }

        /// <summary>
        /// Despite the name, returns true only when every field holds a value: a numeric value must
        /// be greater than 0, and a non-numeric value must be non-blank after trimming. For
        /// example, "0" or "   " returns false, "abc" passes, and calling with no fields returns
        /// true. Parsing uses the current culture.
        /// </summary>
        public static bool IsEditTextEmpty(params SAPbouiCOM.EditText[] args)
        {
            foreach (var arg in args)
            {
                var vlr = arg.Value.ToString().Trim();
                double vlrN;

                if (double.TryParse(vlr, out vlrN))
                {
                    if (vlrN <= 0)
                        return false;
                }
                else if (string.IsNullOrEmpty(vlr))
                    return false;
            }

            return true;
        }

        public static bool IsMultiFilial()
        {
            bool bExiste = false;

            try
            {
                SAPbobsCOM.CompanyService serviceCompany;
                SAPbobsCOM.AdminInfo oAdminInfo;

                serviceCompany = B1Connections.diCompany.GetCompanyService();
                oAdminInfo = serviceCompany.GetAdminInfo();

                // Branch support is read only when the DI version is at or above 882000; below
                // that, the result stays false.
                if (B1Connections.diCompany.Version >= 882000)
                {
                    if (oAdminInfo.EnableBranches == SAPbobsCOM.BoYesNoEnum.tYES)
                    {
                        bExiste = true;
                    }
                }
            }
            catch
            {
            }

            // Any exception from the company service is swallowed, so a failure reports false, the
            // same as branches being disabled.
            return bExiste;

        }
        #endregion
    }
}
