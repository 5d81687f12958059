/*
 * Registers menu mnuConfHor with the form XML SPBZ_CONFHORForm.xml. Each click opens that form and
 * then sets it up through Form__SPBZ_CONFHOR.InitializeForm.
 */
using System.Windows.Forms;
using SAPbouiCOM;
using B1WizardBase;

namespace IntegracaoSync
{
    public class Menu__mnuConfHor : B1XmlFormMenu
    {
        public Menu__mnuConfHor()
        {
            MenuUID = "mnuConfHor";
            LoadXml("SPBZ_CONFHORForm.xml");
        }

        [B1ListenerAttribute(BoEventTypes.et_MENU_CLICK, false)]
        public virtual void OnAfterMenuClick(SAPbouiCOM.MenuEvent pVal)
        {
            LoadForm();
            Form__SPBZ_CONFHOR.InitializeForm();
        }
    }
}
