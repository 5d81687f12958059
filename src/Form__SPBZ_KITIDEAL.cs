/*
 * Sets up form SPBZ_KITIDEAL: InitializeForm calls CarregarTipoOs and CarregarGrupoItens of
 * BLLKitIdeal on the active form, and before each add the record's Code is filled with the next
 * key of the @SPBZ_KITIDEAL master data table.
 */
using System;
using SAPbobsCOM;
using SAPbouiCOM;
using B1WizardBase;
using global::IntegracaoSync.BLL;
using SPBZ_Functions;

namespace IntegracaoSync
{
    public class Form__SPBZ_KITIDEAL : B1Form
    {
		#region Constructors and destructors

		public Form__SPBZ_KITIDEAL()
        {
            this.FormType = "SPBZ_KITIDEAL";
		}

		public static void InitializeForm()
		{
			SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.ActiveForm;
			new BLLKitIdeal().CarregarTipoOs(oForm);
			new BLLKitIdeal().CarregarGrupoItens(oForm);
		}

		#endregion

		#region Event handlers

		#region Load

		[B1Listener(BoEventTypes.et_FORM_DATA_ADD, true)]
        public virtual bool OnBeforeFormDataAdd(BusinessObjectInfo pVal)
        {
			SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
			var fnc = new FormFunctions();
			// Runs before the add, so the key is in place when the record is written; returning
			// true lets the add go on.
			oForm.DataSources.DBDataSources.Item("@SPBZ_KITIDEAL").SetValue("Code", 0, fnc.GetNextKey("@SPBZ_KITIDEAL",BoUTBTableType.bott_MasterData).ToString().Trim());
			return true;
		}

		#endregion Load

		#endregion B1Events

	}
}
