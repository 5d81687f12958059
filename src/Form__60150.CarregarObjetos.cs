using SAPbouiCOM;
using B1WizardBase;

namespace IntegracaoSync
{
    public partial class Form__60150 : B1Form
    {
        /// <summary>
        /// Adds the cost-centre field "txtCnCus" (OINS U_SOLVITIX_CnCus) below the serial number
        /// field "45", and its link button "lknCnCus", which opens the SPBZ_CENCUS picker.
        /// </summary>
        public static void CarregarObjetos(SAPbouiCOM.Form oForm)
        {
            SAPbouiCOM.Item oItemRef = oForm.Items.Item("45");

            SAPbouiCOM.Item oItem = oForm.Items.Add("txtCnCus", BoFormItemTypes.it_EDIT);
            oItem.Left = oItemRef.Left;
            oItem.Top = oItemRef.Top + oItemRef.Height + 5;
            oItem.Width = oItemRef.Width;
            oItem.Height = oItemRef.Height;
            ((SAPbouiCOM.EditText)(oItem.Specific)).DataBind.SetBound(true, "OINS", "U_SOLVITIX_CnCus");

            oItemRef = oItem;
            oItem = oForm.Items.Add("lknCnCus", BoFormItemTypes.it_LINKED_BUTTON);
            oItem.Left = oItemRef.Left - 15;
            oItem.Top = oItemRef.Top;
            oItem.Width = 12;
            oItem.Height = oItemRef.Height;
            oItem.LinkTo = "txtCnCus";
        }
    }
}
