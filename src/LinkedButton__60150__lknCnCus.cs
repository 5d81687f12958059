/*
 * Opens the SPBZ_CENCUS picker when the lknCnCus linked button on form 60150 is clicked. It passes
 * the calling form's UniqueID and the record's current U_SOLVITIX_CnCus value to
 * Form__SPBZ_CENCUS.InitializeForm as the filter.
 */
using System;
using SAPbouiCOM;
using B1WizardBase;
using SPBZ_Functions;

namespace IntegracaoSync
{
    public class LinkedButton__60150__lknCnCus : B1Item
    {
        public LinkedButton__60150__lknCnCus()
        {
            this.FormType = "60150";
            this.ItemUID = "lknCnCus";
        }

        [B1Listener(BoEventTypes.et_CLICK, false)]
        public virtual void OnAfterClick(ItemEvent pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;
            SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);

            SAPbouiCOM.Item oItem = oForm.Items.Item("lknCnCus");
            SAPbouiCOM.LinkedButton lknCnCus = ((SAPbouiCOM.LinkedButton)(oItem.Specific));

            SAPbouiCOM.Form oFormSPBZ_CENCUS;
            
            //Abre o formulario de selecao do SPBZ_Cencus
            FormFunctions oFormFunction = new FormFunctions();
            // Unlike the Tab path in txtCnCus, this opens the picker even when a value is already
            // set, and filters by that value.
            oFormSPBZ_CENCUS = oFormFunction.OpenForm("SPBZ_CENCUSForm.xml", "SPBZ_CENCUS");

            string formUid = oForm.UniqueID;

            // The current U_SOLVITIX_CnCus value of OINS is passed as the picker's filter.
            string formFilterCond = oForm.DataSources.DBDataSources.Item("OINS").GetValue("U_SOLVITIX_CnCus", 0).ToString().Trim();

            Form__SPBZ_CENCUS.InitializeForm(formFilterCond, oFormSPBZ_CENCUS, formUid);
        }
    }
}
