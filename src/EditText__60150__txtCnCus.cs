/*
 * Opens the SPBZ_CENCUS picker from the txtCnCus field on form 60150 when Tab is pressed while the
 * field is empty. The picker is loaded from SPBZ_CENCUSForm.xml. Form__SPBZ_CENCUS.InitializeForm
 * then receives the field's trimmed text as filter and the calling form's UniqueID.
 */
using System;
using SAPbouiCOM;
using B1WizardBase;
using SPBZ_Functions;

namespace IntegracaoSync
{
    public class EditText__60150__txtCnCus : B1Item
    {
        public EditText__60150__txtCnCus()
        {
            this.FormType = "60150";
            this.ItemUID = "txtCnCus";
        }

        [B1Listener(BoEventTypes.et_KEY_DOWN, false)]
        public virtual void OnAfterKeyDown(ItemEvent pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;
            SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);

            SAPbouiCOM.Item oItem = oForm.Items.Item("txtCnCus");
            SAPbouiCOM.EditText oEditText = ((SAPbouiCOM.EditText)(oItem.Specific));

            // A non-empty field keeps its value and opens nothing.
            if (pVal.CharPressed == (int)System.Windows.Forms.Keys.Tab && oEditText.Value.ToString() == "")
            {
                SAPbouiCOM.Form oFormSPBZ_CENCUS;
              
                //Abre o formulario de selecao do SPBZ_Cencus
                FormFunctions oFormFunction = new FormFunctions();
                oFormSPBZ_CENCUS = oFormFunction.OpenForm("SPBZ_CENCUSForm.xml", "SPBZ_CENCUS");

                // The field was just checked to be empty, so this is the trimmed text of an empty
                // field.
                string formFilterCond = ((EditText)(oForm.Items.Item("txtCnCus").Specific)).Value.ToString().Trim();

                string formUid = oForm.UniqueID;

                Form__SPBZ_CENCUS.InitializeForm(formFilterCond, oFormSPBZ_CENCUS, formUid);
            }
        }
    }
}
