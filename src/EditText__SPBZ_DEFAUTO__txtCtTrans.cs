/*
 * After a pick in the txtCtTrans choose-from-list on form SPBZ_DEFAUTO, copies the AcctCode of the
 * first chosen row into the Conta user data source, which InitializeForm binds to this field.
 */
namespace IntegracaoSync
{
    using System;
    using SAPbouiCOM;
	using B1WizardBase;
	
    public class EditText__SPBZ_DEFAUTO__txtCtTrans : B1Item
    {
        public EditText__SPBZ_DEFAUTO__txtCtTrans()
        {
            this.FormType = "SPBZ_DEFAUTO";
			this.ItemUID = "txtCtTrans";
        }


		#region Event handlers

		#region OnAfterChooseFromList

		[B1Listener(BoEventTypes.et_CHOOSE_FROM_LIST, false)]
        public virtual void OnAfterChooseFromList(ItemEvent pVal)
        {

			bool BubbleEvent = pVal.ActionSuccess;

			SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
			SAPbouiCOM.Item oItem = oForm.Items.Item("txtCtTrans");
			SAPbouiCOM.EditText oEdit = (SAPbouiCOM.EditText)oItem.Specific;

			// In find mode nothing is copied and the mode stays as it is.
			if (oForm.Mode == BoFormMode.fm_FIND_MODE)
				return;

			SAPbouiCOM.IChooseFromListEvent oCFLEvento = null;
			// SelectedObjects is read through the IChooseFromListEvent cast; a null table or a
			// table with no rows copies nothing.
			oCFLEvento = ((SAPbouiCOM.IChooseFromListEvent)(pVal));
			SAPbouiCOM.DataTable oDataTable = null;
			oDataTable = oCFLEvento.SelectedObjects;
			if (!(oDataTable == null))
			{

				if (oDataTable.Rows.Count > 0)
				{

					oForm.DataSources.UserDataSources.Item("Conta").Value = oDataTable.GetValue("AcctCode", 0).ToString().Trim();
				}

			}


			// Also reached when nothing was chosen, so closing the list still puts a form that is
			// not adding into update mode.
			if (oForm.Mode != BoFormMode.fm_ADD_MODE)
				oForm.Mode = BoFormMode.fm_UPDATE_MODE;

		}

		#endregion OnAfterChooseFromList

		#endregion B1Events

	}
}
