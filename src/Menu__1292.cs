/*
 * Handles menu 1292 by adding a row to the mtxItem matrix when the active form is an
 * SPBZ_OSCORForm; other forms are left untouched. The menu is enabled only while the matrix's
 * context menu is open, as set by Matrix__SPBZ_OSCORForm__mtxItem.
 */
using System;
using System.Windows.Forms;
using SAPbouiCOM;
using B1WizardBase;

namespace IntegracaoSync
{
    public class Menu__1292 : B1Menu
    {
        public Menu__1292()
        {
            MenuUID = "1292";
        }

        [B1ListenerAttribute(BoEventTypes.et_MENU_CLICK, false)]
        public virtual void OnAfterMenuClick(SAPbouiCOM.MenuEvent pVal)
        {
            var oFormFunction = new SPBZ_Functions.FormFunctions();
            SAPbouiCOM.Matrix oMatrix = null;
            SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.ActiveForm;
            var rs = (SAPbobsCOM.Recordset)B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            try
            {
                switch (oForm.TypeEx)
                {
                    case "SPBZ_OSCORForm":
                        oMatrix = (Matrix)oForm.Items.Item("mtxItem").Specific;
                        var dtData = oForm.DataSources.DataTables.Item("dtData");
                        oMatrix.AddRow(1);
                        // Flushing copies the matrix, including the new row, into dtData so table
                        // and matrix hold the same rows. Focus then moves to column 1 of the last
                        // visible row.
                        oMatrix.FlushToDataSource();
                        oMatrix.SetCellFocus(oMatrix.VisualRowCount, 1);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure is reported in a message box showing the stack trace.
                B1Connections.theAppl.MessageBox(ex.StackTrace, 1, "Error", "Something", "Something Else");
            }
        }
    }
}
