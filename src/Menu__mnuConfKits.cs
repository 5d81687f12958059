/*
 * Registers menu mnuConfKits with the form XML SPBZ_KITIDEALForm.xml. Each click opens that form
 * and then sets it up through Form__SPBZ_KITIDEAL.InitializeForm.
 */
using System.Windows.Forms;
using SAPbouiCOM;
using B1WizardBase;

namespace IntegracaoSync
{
    public class Menu__mnuConfKits : B1XmlFormMenu
    {
        public Menu__mnuConfKits()
        {
            MenuUID = "mnuConfKits";
            LoadXml("SPBZ_KITIDEALForm.xml");
        }

        [B1ListenerAttribute(BoEventTypes.et_MENU_CLICK, false)]
        public virtual void OnAfterMenuClick(SAPbouiCOM.MenuEvent pVal)
        {
            LoadForm();
            Form__SPBZ_KITIDEAL.InitializeForm();
        }
    }
}
