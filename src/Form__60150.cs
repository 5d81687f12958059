/*
 * Adds the custom controls to form 60150 when the form loads or when a record is loaded into it.
 * Each handler probes for item txtCnCus. If the lookup throws, the item is absent and
 * CarregarObjetos builds the controls, so a form that already has them is left unchanged.
 */
using SAPbouiCOM;
using B1WizardBase;
using Utils;
using System.Windows.Forms;

namespace IntegracaoSync
{
    public partial class Form__60150 : B1Form
    {

        public Form__60150()
        {
            this.FormType = "60150";
        }

        [B1Listener(BoEventTypes.et_FORM_DATA_LOAD, false)]
        public virtual void OnAfterFormDataLoad(BusinessObjectInfo pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;
            SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);

            try
            {
                SAPbouiCOM.Item oItem = oForm.Items.Item("txtCnCus");

            }
            catch
            {
                CarregarObjetos(oForm);
            }
        }

        [B1Listener(BoEventTypes.et_FORM_LOAD, false)]
        public virtual void OnAfterFormLoad(SAPbouiCOM.ItemEvent pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;

            SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);

            try
            {
                SAPbouiCOM.Item oItem = oForm.Items.Item("txtCnCus");
            }
            catch
            {
                CarregarObjetos(oForm);
            }
        }
    }
}
