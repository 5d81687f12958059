/*
 * Handles the before-click event of combo box "40" on form type "60110". It looks up the form and
 * the combo, reads the object stored under "tempDTOS" through Funcoes.GetFromSandBox as a
 * DataTable, and returns true in every case.
 */
using System.Windows.Forms;
using SAPbouiCOM;
using Utils;

namespace IntegracaoSync
{
    public class ComboBox__60110__40 : B1WizardBase.B1Item
    {
        public ComboBox__60110__40()
        {
            this.FormType = "60110";
            this.ItemUID = "40";
        }

        [B1WizardBase.B1Listener(SAPbouiCOM.BoEventTypes.et_CLICK, true)]
        public virtual bool OnBeforeClick(SAPbouiCOM.ItemEvent pVal)
        {
            SAPbouiCOM.Form oForm = B1WizardBase.B1Connections.theAppl.Forms.Item(pVal.FormUID);
            SAPbouiCOM.Item oItem_40 = oForm.Items.Item("40");
            SAPbouiCOM.ComboBox oCombo_40 = (SAPbouiCOM.ComboBox)oItem_40.Specific;

            // The cast throws InvalidCastException if the stored object is not a DataTable; a null
            // entry stays null.
            System.Data.DataTable oDtRemessaFaturas = (System.Data.DataTable)Funcoes.GetFromSandBox("tempDTOS");



            return true;
        }
    }
}
