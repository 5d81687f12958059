using System.Collections.Generic;
using System.Windows.Forms;
using SAPbouiCOM;
using B1WizardBase;

namespace IntegracaoSync
{
    public class Menu__1293 : B1Menu
    {
        public Menu__1293()
        {
            MenuUID = "1293";
        }
        [B1ListenerAttribute(BoEventTypes.et_MENU_CLICK, false)]
        public virtual void OnAfterMenuClick(SAPbouiCOM.MenuEvent pVal)
        {
            SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.ActiveForm;
            SAPbouiCOM.Matrix oMtx = null;
            switch (oForm.TypeEx)
            {
                case "SPBZ_OSCORForm":
                    oMtx = (SAPbouiCOM.Matrix)oForm.Items.Item("mtxItem").Specific;
                    var dtData = oForm.DataSources.DataTables.Item("dtData");
                    DelLineDt(oMtx, "dtData", oForm, "#");
                    break;
            }
        }

        /// <summary>
        /// Copies the matrix into the table, removes the table rows for the selected matrix rows,
        /// renumbers DTField from 1, and then reloads the matrix from the table.
        /// </summary>
        public static void DelLineDt(Matrix oMtx, string DataTable, SAPbouiCOM.Form oForm, string DTField)
        {
            oMtx.FlushToDataSource();
            for (int i = oMtx.RowCount; i >= 1; i--)
            {
                if (oMtx.IsRowSelected(i))
                {
                    // Matrix rows start at 1 and table rows at 0. Removing from the last row up
                    // keeps the rows still to be removed at their places.
                    oForm.DataSources.DataTables.Item(DataTable).Rows.Remove(i - 1);
                }
            }
            // Renumbers so "#" runs 1..n with no gaps, for example 1,2,4 becomes 1,2,3.
            for (int i = 0; i < oForm.DataSources.DataTables.Item(DataTable).Rows.Count; i++)
            {
                oForm.DataSources.DataTables.Item(DataTable).SetValue(DTField, i, (i + 1).ToString());
            }
            oMtx.LoadFromDataSourceEx(true);
        }
    }
}
