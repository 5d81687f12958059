/*
 * Fills user field txtUsrCom on form SPBZ_DEFAUTO: a choose-from-list pick copies USERID and
 * U_NAME of the first chosen row into the UsrCom and UsrComNam user data sources, bound to
 * txtUsrCom and txtUsuComN, and every loss of focus passes the form to PreencherUsuario with
 * Us_Type.Comprador.
 */
namespace IntegracaoSync
{
    using System;
    using SAPbouiCOM;
	using B1WizardBase;
	using global::IntegracaoSync.BLL;
	using SPBZ_Functions;
	
    public class EditText__SPBZ_DEFAUTO__txtUsrCom : B1Item
    {
        public EditText__SPBZ_DEFAUTO__txtUsrCom()
        {
            this.FormType = "SPBZ_DEFAUTO";
			this.ItemUID = "txtUsrCom";
        }


		#region Event handlers

		#region OnAfterChooseFromList

		[B1Listener(BoEventTypes.et_CHOOSE_FROM_LIST, false)]
        public virtual void OnAfterChooseFromList(ItemEvent pVal)
        {

			bool BubbleEvent = pVal.ActionSuccess;

			SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
			SAPbouiCOM.Item oItem = oForm.Items.Item("txtUsrCom");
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
					oForm.DataSources.UserDataSources.Item("UsrCom").Value = oDataTable.GetValue("USERID", 0).ToString().Trim();
					oForm.DataSources.UserDataSources.Item("UsrComNam").Value = oDataTable.GetValue("U_NAME", 0).ToString().Trim();
				}

			}


			// Also reached when nothing was chosen, so a form not in add mode goes to update mode
			// either way.
			if (oForm.Mode != BoFormMode.fm_ADD_MODE)
				oForm.Mode = BoFormMode.fm_UPDATE_MODE;

		}

		#endregion OnAfterChooseFromList

		#region OnLostFocus

		[B1Listener(BoEventTypes.et_LOST_FOCUS, false)]
        public virtual void OnLostFocus(ItemEvent pVal)
        {
			SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
			SAPbouiCOM.Item oItem = oForm.Items.Item("txtUsrCom");
			SAPbouiCOM.EditText oEdit = (SAPbouiCOM.EditText)oItem.Specific;
			var BLLConf = new BLLConfiguracaoAutomacao();
			
			// Same call as the txtUsrCon handler except for the Us_Type value, Comprador here; it
			// has no mode check and runs on every focus loss, with a new BLLConfiguracaoAutomacao
			// each time.
			BLLConf.PreencherUsuario(oForm, BLLConfiguracaoAutomacao.Us_Type.Comprador);
		}

		#endregion OnLostFocus	
		
		#endregion B1Events

	}
}
