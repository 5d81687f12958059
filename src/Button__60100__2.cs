/*
 * Handles the after-event of pressing item "2" on form type 60100: it resolves the form and the
 * button, then checks whether the form is in add mode, and that branch does nothing.
 */
using SAPbouiCOM;
using B1WizardBase;
using Utils;

namespace IntegracaoSync
{
    public class Button__60100__2 : B1Item
    {
        public Button__60100__2()
        {
            this.FormType = "60100";
            this.ItemUID = "2";
        }

        [B1Listener(BoEventTypes.et_ITEM_PRESSED, false)]
        public virtual void OnAfterItemPressed(ItemEvent pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;
            SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);

            SAPbouiCOM.Item oItem = oForm.Items.Item("2");
            SAPbouiCOM.Button oButton = ((SAPbouiCOM.Button)(oItem.Specific));

            if (oForm.Mode == BoFormMode.fm_ADD_MODE)
            {

            }
        }
    }
}
