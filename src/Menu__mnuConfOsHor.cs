/*
 * Opens the SPBZ_CONOSHOR form from SPBZ_CONOSHORForm.xml through menu mnuConfOsHor, keeping only
 * one copy open.
 */
using System.Windows.Forms;
using SAPbouiCOM;
using B1WizardBase;

namespace IntegracaoSync
{
    public class Menu__mnuConfOsHor : B1XmlFormMenu
    {
        public Menu__mnuConfOsHor()
        {
            MenuUID = "mnuConfOsHor";
            LoadXml("SPBZ_CONOSHORForm.xml");
        }

        [B1ListenerAttribute(BoEventTypes.et_MENU_CLICK, false)]
        public virtual void OnAfterMenuClick(SAPbouiCOM.MenuEvent pVal)
        {
            try
            {
                // GetForm throws when no SPBZ_CONOSHOR form with count 1 is open, and the catch
                // then loads and sets up a new form; otherwise only a warning is shown. Any other
                // exception also reaches the catch.
                SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.GetForm("SPBZ_CONOSHOR", 1);
                B1Connections.theAppl.StatusBar.SetText("Formulário já esta aberto", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
            }
            catch
            {
                LoadForm();
                Form__SPBZ_CONOSHOR.InitializeForm();
            }
        }
    }
}
