/*
 * Lets the user pick a folder path when button "btnBus3" of form type "SPBZ_DEFAUTO" is clicked.
 * The handler shows FormAuxiliar's folder dialog on a separate thread, waits for it to finish, and
 * copies the chosen path into the form's "DirQrC" user data source.
 */
using System.Linq;
using System.Windows.Forms;
using System.Threading;

namespace IntegracaoSync
{
    public class Button__SPBZ_DEFAUTO__btnBus3 : B1WizardBase.B1Item
    {
        public Button__SPBZ_DEFAUTO__btnBus3()
        {
            this.FormType = "SPBZ_DEFAUTO";
            this.ItemUID = "btnBus3";
        }

        [B1WizardBase.B1Listener(SAPbouiCOM.BoEventTypes.et_CLICK, false)]
        public virtual void OnAfterClick(SAPbouiCOM.ItemEvent pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;
            SAPbouiCOM.Form form = B1WizardBase.B1Connections.theAppl.Forms.Item(pVal.FormUID);
            SAPbouiCOM.Item item_btnBus3 = form.Items.Item("btnBus3");
            SAPbouiCOM.Button btn_btnBus3 = (SAPbouiCOM.Button)item_btnBus3.Specific;

            FormAuxiliar fAuxiliar = new FormAuxiliar();
            // Windows Forms dialogs need a single-threaded apartment, so the dialog runs on its
            // own STA thread. Join blocks the click handler until the thread ends, so SFile is set
            // before it is read.
            Thread t = new Thread(new ThreadStart(fAuxiliar.OpenFolderDialog));
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();

            // A null or empty SFile leaves both the data source and the form mode unchanged.
            if (!string.IsNullOrEmpty(fAuxiliar.SFile))
            {
                form.DataSources.UserDataSources.Item("DirQrC").Value = fAuxiliar.SFile;
                // Add mode is kept; any other mode becomes update so that OK saves the new path.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
            }
        }
    }
}
