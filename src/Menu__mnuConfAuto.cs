/*
 * Registers menu mnuConfAuto with the form XML SPBZ_DEFAUTOForm.xml. Each click opens that form
 * and then sets it up through Form__SPBZ_DEFAUTO.InitializeForm.
 */
using System.Windows.Forms;
using SAPbouiCOM;
using B1WizardBase;

namespace IntegracaoSync
{
    public class Menu__mnuConfAuto : B1XmlFormMenu
    {
        public Menu__mnuConfAuto()
        {
            MenuUID = "mnuConfAuto";
            LoadXml("SPBZ_DEFAUTOForm.xml");
        }

        [B1ListenerAttribute(BoEventTypes.et_MENU_CLICK, false)]
        public virtual void OnAfterMenuClick(SAPbouiCOM.MenuEvent pVal)
        {
            LoadForm();
            Form__SPBZ_DEFAUTO.InitializeForm();
        }
    }
}
