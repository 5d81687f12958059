/*
 * Opens SPBZ_GERARQ from SPBZ_GERARQForm.xml through menu mnuGerArq. LoadForm must come first,
 * because Form__SPBZ_GERARQ.InitializeForm works on the active form.
 */
using System.Windows.Forms;
using SAPbouiCOM;
using B1WizardBase;

namespace IntegracaoSync
{
    public class Menu__mnuGerArq : B1XmlFormMenu
    {
        public Menu__mnuGerArq()
        {
            MenuUID = "mnuGerArq";
            LoadXml("SPBZ_GERARQForm.xml");
        }

        [B1ListenerAttribute(BoEventTypes.et_MENU_CLICK, false)]
        public virtual void OnAfterMenuClick(SAPbouiCOM.MenuEvent pVal)
        {
            LoadForm();
            Form__SPBZ_GERARQ.InitializeForm();
        }
    }
}
