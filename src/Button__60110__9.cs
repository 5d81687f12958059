/*
 * Binds an after-item-pressed handler to item "9" of form type "60110". Each time it fires, the
 * handler looks up the open form by the event's FormUID, fetches item "9" and casts its Specific
 * object to a Button.
 */
using System.Windows.Forms;
using SAPbouiCOM;
using Utils;

namespace IntegracaoSync
{
    public class Button__60110__9 : B1WizardBase.B1Item
    {
        public Button__60110__9()
        {
            this.FormType = "60110";
            this.ItemUID = "9";
        }

        [B1WizardBase.B1Listener(BoEventTypes.et_ITEM_PRESSED, false)]
        public virtual void OnAfterItemPressed(SAPbouiCOM.ItemEvent pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;
            SAPbouiCOM.Form form = B1WizardBase.B1Connections.theAppl.Forms.Item(pVal.FormUID);
            SAPbouiCOM.Item item_9 = form.Items.Item("9");
            SAPbouiCOM.Button btn_9 = (SAPbouiCOM.Button)item_9.Specific;

            if (pVal.ActionSuccess)
            {

            }
        }
    }
}
