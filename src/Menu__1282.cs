/*
 * Subscribes to the after-click of menu 1282 with an empty handler, so the click triggers no added
 * action.
 */
using SAPbouiCOM;
using B1WizardBase;

namespace IntegracaoSync
{
    public class Menu__1282 : B1Menu
    {

        public Menu__1282()
        {
            this.MenuUID = "1282";
        }

        [B1Listener(BoEventTypes.et_MENU_CLICK, false)]
        public virtual void OnAfterMenuClick(MenuEvent pVal)
        {

        }

    }
}
