/*
 * After a click on btnBus2 of form SPBZ_DEFAUTO, opens a folder dialog through FormAuxiliar and
 * copies the chosen path into the DirRet user data source, which InitializeForm binds to
 * txtDirRet.
 */
namespace IntegracaoSync
{
	using System.Linq;
    using SAPbouiCOM;
	using B1WizardBase;

    public class Button__SPBZ_DEFAUTO__btnBus2 : B1Item
    {
        public Button__SPBZ_DEFAUTO__btnBus2()
        {
            this.FormType = "SPBZ_DEFAUTO";
			this.ItemUID = "btnBus2";
        }


		#region Event handlers

		#region OnAfterClick

		[B1Listener(BoEventTypes.et_CLICK, false)]
        public virtual void OnAfterClick(ItemEvent pVal)
        {

			bool BubbleEvent = pVal.ActionSuccess;

			SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
			SAPbouiCOM.Item oItem = oForm.Items.Item("btnBus2");
			SAPbouiCOM.Button oButton = (SAPbouiCOM.Button)oItem.Specific;

			FormAuxiliar WindowUtil = new FormAuxiliar();
		 	// The dialog runs on its own STA thread, and Join blocks this handler until that
		 	// thread ends, so SFile is read only after the dialog returns.
		 	System.Threading.Thread WinThread = new System.Threading.Thread(new System.Threading.ThreadStart(WindowUtil.OpenFolderDialog));
			WinThread.SetApartmentState(System.Threading.ApartmentState.STA);
			WinThread.Start();
			WinThread.Join();

			// An empty SFile leaves the path and the form mode untouched; otherwise a form not in
			// add mode is put in update mode so the change can be saved.
			if (!string.IsNullOrEmpty(WindowUtil.SFile))
			{
				oForm.DataSources.UserDataSources.Item("DirRet").Value = WindowUtil.SFile;
				if (oForm.Mode != BoFormMode.fm_ADD_MODE)
					oForm.Mode = BoFormMode.fm_UPDATE_MODE;
			}
		}

		#endregion OnAfterClick

		#endregion B1Events

	}
}
