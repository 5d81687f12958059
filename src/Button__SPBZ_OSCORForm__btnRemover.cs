/*
 * Removes the selected rows of the SPBZ_OSCORForm item matrix when btnRemover is clicked. The
 * handler switches the form to update mode and calls DelLineDt. DelLineDt flushes the matrix,
 * deletes the selected rows from the named data table, renumbers the given column from 1 and
 * reloads the matrix from the table.
 */
using System.Collections.Generic;
using SAPbouiCOM;
using B1WizardBase;
using Utils;
using System.Windows.Forms;
using SPBZ_Functions;

namespace IntegracaoSync
{
    public class Button__SPBZ_OSCORForm__btnRemover : B1Item
    {
        public Button__SPBZ_OSCORForm__btnRemover()
        {
            this.FormType = "SPBZ_OSCORForm";
            this.ItemUID = "btnRemover";
        }

        [B1Listener(BoEventTypes.et_CLICK, false)]
        public virtual void OnAfterClick(ItemEvent pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;
            SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);

            SAPbouiCOM.Item oItem = oForm.Items.Item("1");
            SAPbouiCOM.Button oButton = ((SAPbouiCOM.Button)(oItem.Specific));

            SAPbouiCOM.Matrix oMtx = ((SAPbouiCOM.Matrix)(oForm.Items.Item("mtxItem").Specific));

            // Update mode lets the OK button's update-mode branch save the shortened list.
            oForm.Mode = BoFormMode.fm_UPDATE_MODE;

            SAPbouiCOM.DataTable dt = oForm.DataSources.DataTables.Item("dtData");

            DelLineDt(oMtx, "dtData", oForm, "#");
        }

        public static void DelLineDt(SAPbouiCOM.Matrix oMtx, string DataTable, SAPbouiCOM.Form oForm, string DTField)
        {
            // The rows typed or picked since the last load are copied into the data table first.
            oMtx.FlushToDataSource();
            // Rows are removed from last to first so lower indexes stay valid while removing;
            // matrix row i maps to table row i - 1.
            for (int i = oMtx.RowCount; i >= 1; i--)
            {
                if (oMtx.IsRowSelected(i))
                {
                    oForm.DataSources.DataTables.Item(DataTable).Rows.Remove(i - 1);
                }
            }

            for (int i = 0; i < oForm.DataSources.DataTables.Item(DataTable).Rows.Count; i++)
            {
                // Renumbering closes the gaps: after removing row 2 of 4, the remaining rows get
                // 1, 2 and 3.
                oForm.DataSources.DataTables.Item(DataTable).SetValue(DTField, i, (i + 1).ToString());
            }

            oMtx.LoadFromDataSourceEx(true);
        }
    }
}
