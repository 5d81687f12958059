/*
 * Handles the after-click of button btnArqTrab on forms of type SPBZ_GERARQ. It finds the clicked
 * form by its FormUID and passes it to BLLArquivoTrabalho.GerarArquivosTrabalho, which reads what
 * it needs from that form.
 */
using System.Windows.Forms;
using SAPbouiCOM;
using B1WizardBase;
using global::IntegracaoSync.BLL;

namespace IntegracaoSync
{
    public class Button__SPBZ_GERARQ__btnArqTrab : B1Item
    {
        public Button__SPBZ_GERARQ__btnArqTrab()
        {
            FormType = "SPBZ_GERARQ";
            ItemUID = "btnArqTrab";
        }

        /// <summary>
        /// The false flag registers this handler for the after event, so it runs once the click has
        /// already been processed.
        /// </summary>
        [B1ListenerAttribute(BoEventTypes.et_CLICK, false)]
        public virtual void OnAfterClick(SAPbouiCOM.ItemEvent pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;

            SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
            SAPbouiCOM.Item oItem = oForm.Items.Item("btnArqTrab");
            SAPbouiCOM.Button oButton = (SAPbouiCOM.Button)oItem.Specific;
            var bllArquivoTrabalho = new BLLArquivoTrabalho();
            bllArquivoTrabalho.GerarArquivosTrabalho(oForm);
        }
    }
}
