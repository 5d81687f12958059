/*
 * Fills the warehouse field txtDep on form SPBZ_DEFAUTO: a choose-from-list pick copies WhsCode
 * and WhsName of the first chosen row into the Deposito and DepNam user data sources, bound to
 * txtDep and txtDepNam, and every loss of focus hands the form to
 * BLLConfiguracaoAutomacao.PreencherDeposito.
 */
using System;
using SAPbouiCOM;
using B1WizardBase;
using global::IntegracaoSync.BLL;
using SPBZ_Functions;

namespace IntegracaoSync
{
    public class EditText__SPBZ_DEFAUTO__txtDep : B1Item
    {
        public EditText__SPBZ_DEFAUTO__txtDep()
        {
            this.FormType = "SPBZ_DEFAUTO";
			this.ItemUID = "txtDep";
        }


		#region Event handlers

		#region OnAfterChooseFromList

		[B1Listener(BoEventTypes.et_CHOOSE_FROM_LIST, false)]
        public virtual void OnAfterChooseFromList(ItemEvent pVal)
        {

			bool BubbleEvent = pVal.ActionSuccess;

			SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
			SAPbouiCOM.Item oItem = oForm.Items.Item("txtDep");
			SAPbouiCOM.EditText oEdit = (SAPbouiCOM.EditText)oItem.Specific;

			// Find mode skips both the copy and the mode change.
			if (oForm.Mode == BoFormMode.fm_FIND_MODE)
				return;

			SAPbouiCOM.IChooseFromListEvent oCFLEvento = null;
			oCFLEvento = ((SAPbouiCOM.IChooseFromListEvent)(pVal));
			SAPbouiCOM.DataTable oDataTable = null;
			oDataTable = oCFLEvento.SelectedObjects;
			if (!(oDataTable == null))
			{

				if (oDataTable.Rows.Count > 0)
				{

					// Only row 0 is read, so any further selected rows are ignored; both values
					// are trimmed before they are stored.
					oForm.DataSources.UserDataSources.Item("Deposito").Value = oDataTable.GetValue("WhsCode", 0).ToString().Trim();
					oForm.DataSources.UserDataSources.Item("DepNam").Value = oDataTable.GetValue("WhsName", 0).ToString().Trim();
				}

			}


			// Reached also when the list closed without a choice, so a form not in add mode goes
			// to update mode either way.
			if (oForm.Mode != BoFormMode.fm_ADD_MODE)
				oForm.Mode = BoFormMode.fm_UPDATE_MODE;

		}

		#endregion OnAfterChooseFromList

		#region OnLostFocus

		/// <summary>
		/// No mode check precedes the call, so it runs in find mode too and on every focus loss,
		/// whether or not the value changed; each call builds a new BLLConfiguracaoAutomacao.
		/// </summary>
		[B1Listener(BoEventTypes.et_LOST_FOCUS, false)]
        public virtual void OnLostFocus(ItemEvent pVal)
        {
			SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
			SAPbouiCOM.Item oItem = oForm.Items.Item("txtDep");
			SAPbouiCOM.EditText oEdit = (SAPbouiCOM.EditText)oItem.Specific;
			var BLLConf = new BLLConfiguracaoAutomacao();
			BLLConf.PreencherDeposito(oForm);
		}

		#endregion OnLostFocus	
		
		#endregion B1Events

	}
}
