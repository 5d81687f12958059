/*
 * Handles events of the mtxItem matrix on SPBZ_OSCORForm. A right-click briefly enables menus 1292
 * and 1293, which Menu__1292 and Menu__1293 use to add and delete rows. A choose-from-list pick
 * fills the picked row's item columns through CFL2Matrix. None of this happens in find mode.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SAPbouiCOM;
using B1WizardBase;

namespace IntegracaoSync
{
    public class Matrix__SPBZ_OSCORForm__mtxItem : B1Item
    {
        public Matrix__SPBZ_OSCORForm__mtxItem()
        {
            FormType = "SPBZ_OSCORForm";
            ItemUID = "mtxItem";
        }

        /// <summary>
        /// True registers the before event, and returning true lets the context menu open. Menu
        /// 1293 is enabled only when the matrix has rows, so deleting is never offered on an empty
        /// matrix.
        /// </summary>
        [B1ListenerAttribute(BoEventTypes.et_RIGHT_CLICK, true)]
        public virtual bool OnBeforeRightClick(SAPbouiCOM.ContextMenuInfo pVal)
        {
            bool BubbleEvent = true;
            SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
            SAPbouiCOM.Item oItem = oForm.Items.Item("mtxItem");
            SAPbouiCOM.Matrix oMtx = (SAPbouiCOM.Matrix)oItem.Specific;
            if (oForm.Mode != BoFormMode.fm_FIND_MODE)
            {
                oForm.EnableMenu("1292", true);
                if (oMtx.RowCount > 0)
                    oForm.EnableMenu("1293", true);
            }
            return BubbleEvent;
        }

        [B1ListenerAttribute(BoEventTypes.et_RIGHT_CLICK, false)]
        public virtual void OnAfterRightClick(SAPbouiCOM.ContextMenuInfo pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;
            SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
            SAPbouiCOM.Item oItem = oForm.Items.Item("mtxItem");
            SAPbouiCOM.Matrix oMtx = (SAPbouiCOM.Matrix)oItem.Specific;
            // Disabling both menus after the click keeps them active only while this matrix's
            // context menu is in use.
            if (oForm.Mode != BoFormMode.fm_FIND_MODE)
            {
                oForm.EnableMenu("1292", false);
                oForm.EnableMenu("1293", false);
            }
        }

        [B1ListenerAttribute(BoEventTypes.et_CHOOSE_FROM_LIST, true)]
        public virtual bool OnBeforeChooseFromList(SAPbouiCOM.ItemEvent pVal)
        {
            bool BubbleEvent = true;
            SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
            SAPbouiCOM.Item oItem = oForm.Items.Item("mtxItem");
            SAPbouiCOM.Matrix oMtx = (SAPbouiCOM.Matrix)oItem.Specific;
            return BubbleEvent;
        }

        [B1ListenerAttribute(BoEventTypes.et_CHOOSE_FROM_LIST, false)]
        public virtual void OnAfterChooseFromList(SAPbouiCOM.ItemEvent pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;
            SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
            SAPbouiCOM.Item oItem = oForm.Items.Item("mtxItem");
            SAPbouiCOM.Matrix oMtx = (SAPbouiCOM.Matrix)oItem.Specific;
            if (oForm.Mode == BoFormMode.fm_FIND_MODE) { return; }
            try
            {
                SAPbouiCOM.IChooseFromListEvent oCFLEvento = (SAPbouiCOM.IChooseFromListEvent)pVal;
                SAPbouiCOM.DataTable oDataTable = oCFLEvento.SelectedObjects;
                // Only the first selected record is used, and any exception in this block is
                // ignored.
                if (oDataTable != null && oDataTable.Rows.Count > 0)
                {
                    CFL2Matrix(pVal.ColUID, oDataTable, oMtx, pVal.Row);
                    // This moves an unchanged form into update mode, so the edit counts as a
                    // pending change.
                    if (oForm.Mode == BoFormMode.fm_OK_MODE)
                    {
                        oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Copies the first row of the chosen table into matrix row iRow. Each of the three picking
        /// columns maps the same four matrix columns to CodeBars, ItemName, ItemCode and ItemClass;
        /// only the order differs. Any other column gives an empty map, so nothing is written. For
        /// example, a pick in colItemCod on row 3 writes the chosen CodeBars into colBarCode of row
        /// 3, and fills the other three columns the same way.
        /// </summary>
        public void CFL2Matrix(string sCFLColumn, DataTable dtChoose, Matrix oMtx, int iRow)
        {
            Dictionary<string, string> mapC2M = new Dictionary<string, string>();

            switch (sCFLColumn)
            {
                case "colBarCode":
                    mapC2M.Add("colItemCod", "ItemCode");
                    mapC2M.Add("colItemDes", "ItemName");
                    mapC2M.Add("colBarCode", "CodeBars");
                    mapC2M.Add("colItemCla", "ItemClass");
                    break;
                case "colItemCod":
                    mapC2M.Add("colBarCode", "CodeBars");
                    mapC2M.Add("colItemDes", "ItemName");
                    mapC2M.Add("colItemCod", "ItemCode");
                    mapC2M.Add("colItemCla", "ItemClass");
                    break;
                case "colItemDes":
                    mapC2M.Add("colItemCod", "ItemCode");
                    mapC2M.Add("colBarCode", "CodeBars");
                    mapC2M.Add("colItemDes", "ItemName");
                    mapC2M.Add("colItemCla", "ItemClass");
                    break;
            }

            foreach (KeyValuePair<string, string> kvp in mapC2M)
            {
                // A column that cannot be read or written is skipped, and the remaining columns
                // are still filled.
                try
                {
                    SAPbouiCOM.EditText oEdit = (SAPbouiCOM.EditText)oMtx.Columns.Item(kvp.Key).Cells.Item(iRow).Specific;
                    string sValue = dtChoose.GetValue(kvp.Value, 0).ToString().Trim();
                    oEdit.Value = sValue;
                }
                catch (Exception) { }

            }
        }
    }
}
