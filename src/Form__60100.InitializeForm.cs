using SAPbouiCOM;
using B1WizardBase;

namespace IntegracaoSync
{
    public partial class Form__60100 : B1Form
    {
        /// <summary>
        /// Adds the "chkMec" check box (OHEM U_Mecanico Y/N) and the "MecResp" combo of the
        /// mechanics (OHEM U_empID) below item "69", then the CFLMec list.
        /// </summary>
        public static void InitializeForm(SAPbouiCOM.Form oForm)
        {
            SAPbouiCOM.Item oItemRef = oForm.Items.Item("69");

            SAPbouiCOM.Item oItem = oForm.Items.Add("chkMec", BoFormItemTypes.it_CHECK_BOX);
            oItem.Left = oItemRef.Left;
            oItem.Top = oItemRef.Top + oItemRef.Height + 5;
            oItem.Width = 150;
            oItem.Height = oItemRef.Height;
            SAPbouiCOM.CheckBox chkMec = ((SAPbouiCOM.CheckBox)(oItem.Specific));
            chkMec.Caption = "Mecânico";
            chkMec.ValOn = "Y";
            chkMec.ValOff = "N";
            chkMec.DataBind.SetBound(true, "OHEM", "U_Mecanico");

            oItemRef = oItem;
            oItem = oForm.Items.Add("MecResp", BoFormItemTypes.it_COMBO_BOX);
            oItem.Left = oItemRef.Left;
            oItem.Top = oItemRef.Top + oItemRef.Height + 5;
            oItem.Width = 150;
            oItem.Height = oItemRef.Height;
            SAPbouiCOM.ComboBox cmbMecResp = ((SAPbouiCOM.ComboBox)(oItem.Specific));
            cmbMecResp.DataBind.SetBound(true, "OHEM", "U_empID");

            // The empty value lets the combo be cleared when the employee is a mechanic himself.
            cmbMecResp.ValidValues.Add("", "");
            SAPbobsCOM.Recordset oRec = ((SAPbobsCOM.Recordset)(B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset)));
            oRec.DoQuery("SELECT empID, firstName, lastName FROM OHEM WHERE U_Mecanico = 'Y' ORDER BY firstName");
            while (!oRec.EoF)
            {
                cmbMecResp.ValidValues.Add(oRec.Fields.Item("empID").Value.ToString(), (oRec.Fields.Item("firstName").Value.ToString() + " " + oRec.Fields.Item("lastName").Value.ToString()).Trim());
                oRec.MoveNext();
            }

            AddChooseFromListMec(oForm);
        }
    }
}
