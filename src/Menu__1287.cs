/*
 * On the after-click of menu 1287, flushes the mtxItem matrix to its data source when the active
 * form's type is SPBZ_OSCORForm. This puts the matrix edits into the form's data source. Any other
 * active form type passes through the switch with no action.
 */
using SAPbouiCOM;
using B1WizardBase;
using SPBZ_Functions;

namespace IntegracaoSync
{
    public class Menu__1287 : B1Menu
    {
  
        public Menu__1287()
        {
            this.MenuUID = "1287";
        }

        [B1Listener(BoEventTypes.et_MENU_CLICK, false)]
        public virtual void OnAfterMenuClick(MenuEvent pVal)
        {
            FormFunctions oFormFunction = new FormFunctions();

            SAPbouiCOM.DataTable dtData = null;
            SAPbouiCOM.Matrix oMtx = null;
          
            SAPbouiCOM.Form oActiveForm = B1Connections.theAppl.Forms.ActiveForm;
            SAPbobsCOM.Recordset oRecordSet = (SAPbobsCOM.Recordset)B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);

            // Form types are matched by TypeEx, the string type of whichever form is active when
            // the menu is clicked.
            switch (oActiveForm.TypeEx)
            {

                case "SPBZ_OSCORForm":
                    oMtx = ((SAPbouiCOM.Matrix)(oActiveForm.Items.Item("mtxItem").Specific));
                    dtData = oActiveForm.DataSources.DataTables.Item("dtData");
                    oMtx.FlushToDataSource();
                    break;
            }
        }

    }
}
