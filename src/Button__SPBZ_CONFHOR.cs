namespace IntegracaoSync
{
    using SAPbouiCOM;
    using SAPbobsCOM;
    using System.Runtime.CompilerServices;
    using System.CodeDom.Compiler;
    using B1WizardBase;
    using System.Web;

    [FormAttribute("SPBZ_CONFHOR", "SPBZ_CONFHOR.b1f")]
    [CompilerGenerated()]
    [GeneratedCode("B1WizardBuilder", "4.0.65.1")]
    public class Button__SPBZ_CONFHOR__btnCar : B1Item
    {
        public Button__SPBZ_CONFHOR__btnCar()
        {
            this.FormType = "SPBZ_CONFHOR";
            this.ItemUID = "btnCar";
        }

        [B1ListenerAttribute(BoEventTypes.et_CLICK, false)]
        public virtual void OnAfterClick(ItemEvent pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;
            Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
            Item oItem = oForm.Items.Item("btnCar");
            Button oButton = ((Button)(oItem.Specific));

            new global::IntegracaoSync.BLL.BLLConferenciaHorimetro().LerArquivoHorimetro(oForm);
        }
    }

    [FormAttribute("SPBZ_CONFHOR", "SPBZ_CONFHOR.b1f")]
    [CompilerGenerated()]
    [GeneratedCode("B1WizardBuilder", "4.0.65.1")]
    public class Button__SPBZ_CONFHOR__btnProc : B1Item
    {
        public Button__SPBZ_CONFHOR__btnProc()
        {
            this.FormType = "SPBZ_CONFHOR";
            this.ItemUID = "btnProc";
        }

        [B1ListenerAttribute(BoEventTypes.et_CLICK, false)]
        public virtual void OnAfterClick(ItemEvent pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;
            Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
            Item oItem = oForm.Items.Item("btnProc");
            Button oButton = ((Button)(oItem.Specific));

            new global::IntegracaoSync.BLL.BLLConferenciaHorimetro().Processar(oForm);
            new global::IntegracaoSync.BLL.BLLConferenciaHorimetro().LerArquivoHorimetro(oForm);
        }
    }
 
    
}
