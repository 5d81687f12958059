/*
 * Keeps the MecResp combo box in step with the chkMec check box on form 60100 after a press. When
 * checked, focus moves to item "69", MecResp is disabled and its selection is set by the empty
 * value. When unchecked, MecResp is enabled again and its value is left as it is.
 */
using SAPbouiCOM;
using B1WizardBase;

namespace IntegracaoSync
{
    public class CheckBox__60100__chkMec : B1Item
    {
        public CheckBox__60100__chkMec()
        {
            this.FormType = "60100";
            this.ItemUID = "chkMec";
        }

        [B1Listener(BoEventTypes.et_ITEM_PRESSED, false)]
        public virtual void OnAfterItemPressed(ItemEvent pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;
            SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);

            SAPbouiCOM.Item oItem = oForm.Items.Item("chkMec");
            SAPbouiCOM.CheckBox chkMec = ((SAPbouiCOM.CheckBox)(oItem.Specific));

            if (((CheckBox)(oForm.Items.Item("chkMec").Specific)).Checked == true)
            {
                oForm.ActiveItem = "69";
                oForm.Items.Item("MecResp").Enabled = false;
                ((SAPbouiCOM.ComboBox)(oForm.Items.Item("MecResp").Specific)).Select("", SAPbouiCOM.BoSearchKey.psk_ByValue);
            }
            else
            {
                oForm.Items.Item("MecResp").Enabled = true;
            }
        }
    }
}
