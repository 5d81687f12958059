/*
 * Registers listeners for form type 60100: after a form of that type loads, it is passed to
 * InitializeForm, and the before-load handler returns true so the load proceeds.
 * AddChooseFromListMec adds a single-selection choose-from-list with UID "CFLMec" for object type
 * "171". The list is limited to records whose U_Mecanico equals "Y", and the catch reports the DI
 * company's last error text.
 */
using SAPbouiCOM;
using B1WizardBase;
using Utils;

namespace IntegracaoSync
{
    public partial class Form__60100 : B1Form
    {
        public Form__60100()
        {
            this.FormType = "60100";
        }

        [B1Listener(BoEventTypes.et_FORM_LOAD, true)]
        public virtual bool OnBeforeFormLoad(SAPbouiCOM.ItemEvent pVal)
        {
            SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);

            return true;
        }

        [B1Listener(BoEventTypes.et_FORM_LOAD, false)]
        public virtual void OnAfterFormLoad(SAPbouiCOM.ItemEvent pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;

            SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
            InitializeForm(oForm);
        }

        public static void AddChooseFromListMec(SAPbouiCOM.Form form)
        {
            try
            {
                SAPbouiCOM.ChooseFromListCollection oCFLs = null;
                SAPbouiCOM.ChooseFromList oCFL = null;

                SAPbouiCOM.Conditions oCons = null;
                SAPbouiCOM.Condition oCon = null;

                //Condição para a lista do técnico
                oCFLs = form.ChooseFromLists;

                SAPbouiCOM.ChooseFromListCreationParams oCFLCreationParams = (SAPbouiCOM.ChooseFromListCreationParams)(B1Connections.theAppl.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_ChooseFromListCreationParams));
                oCFLCreationParams.MultiSelection = false;
                oCFLCreationParams.ObjectType = "171";
                oCFLCreationParams.UniqueID = "CFLMec";

                // The UID "CFLMec" is fixed, so a second call on the same form reuses it. Any
                // exception raised here lands in the catch.
                oCFL = oCFLs.Add(oCFLCreationParams);

                oCons = oCFL.GetConditions();

                oCon = oCons.Add();
                oCon.Alias = "U_Mecanico";
                oCon.Operation = BoConditionOperation.co_EQUAL;
                oCon.CondVal = "Y";

                // The condition added above takes effect only once it is written back with
                // SetConditions.
                oCFL.SetConditions(oCons);
            }
            catch
            {
                string strLastError = B1Connections.diCompany.GetLastErrorDescription();
                B1Connections.theAppl.MessageBox(strLastError, 1, "Ok", "", "");
            }
        }
    }
}
