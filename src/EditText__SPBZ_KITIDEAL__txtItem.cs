/*
 * After a pick in the txtItem choose-from-list on form SPBZ_KITIDEAL, writes the Code of the first
 * chosen row into field U_Item of the @SPBZ_KITIDEAL database data source and, when the form is
 * not adding, switches it to update mode.
 */
using System;
using SAPbouiCOM;
using B1WizardBase;
using global::IntegracaoSync.BLL;

namespace IntegracaoSync
{
    public class EditText__SPBZ_KITIDEAL__txtItem : B1Item
    {
        public EditText__SPBZ_KITIDEAL__txtItem()
        {
            this.FormType = "SPBZ_KITIDEAL";
			this.ItemUID = "txtItem";
        }


		#region Event handlers

		#region OnAfterChooseFromList

		[B1Listener(BoEventTypes.et_CHOOSE_FROM_LIST, false)]
        public virtual void OnAfterChooseFromList(ItemEvent pVal)
        {

			bool BubbleEvent = pVal.ActionSuccess;

			SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
			SAPbouiCOM.Item oItem = oForm.Items.Item("txtItem");
			SAPbouiCOM.EditText oEdit = (SAPbouiCOM.EditText)oItem.Specific;

			// Find mode leaves U_Item and the mode alone.
			if (oForm.Mode == BoFormMode.fm_FIND_MODE)
				return;

			SAPbouiCOM.IChooseFromListEvent oCFLEvento = null;
			oCFLEvento = ((SAPbouiCOM.IChooseFromListEvent)(pVal));
			SAPbouiCOM.DataTable oDataTable = null;
			oDataTable = oCFLEvento.SelectedObjects;
			// A list closed with no selection keeps the stored item and the form's mode.
			if (!(oDataTable == null) && oDataTable.Rows.Count > 0)
			{
				// Offset 0 is the first record of the data source; the chosen code is trimmed
				// before it is stored.
				oForm.DataSources.DBDataSources.Item("@SPBZ_KITIDEAL").SetValue("U_Item", 0,  oDataTable.GetValue("Code", 0).ToString().Trim() );
			}
			else
			{
				return;
			}

			// Reached only after U_Item was set, unlike the SPBZ_DEFAUTO handlers, which change
			// the mode even with no selection.
			if (oForm.Mode != BoFormMode.fm_ADD_MODE)
				oForm.Mode = BoFormMode.fm_UPDATE_MODE;

		}

		#endregion OnAfterChooseFromList

		#endregion B1Events

	}
}
