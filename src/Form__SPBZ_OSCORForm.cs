/*
 * Sets up the item matrix of an SPBZ_OSCORForm for one document. InitializeForm defines the dtData
 * columns and binds each matrix column to the table column of the same name. It then attaches
 * three choose-from-lists to the barcode, item code and description columns. Finally it fills
 * dtData from the @SPBZ_ITENS_OS rows whose U_OSCode matches the given document number and loads
 * the matrix. The document number and call ID are kept in static fields shared by all instances.
 * Menu__1292 and Menu__1293 edit the rows, and Matrix__SPBZ_OSCORForm__mtxItem handles picks.
 */
using System;
using SAPbouiCOM;
using B1WizardBase;

namespace IntegracaoSync
{
    public class Form__SPBZ_OSCORForm : B1Form
    {
        public static string oFormOSDocNum;
        public static string oFormOSCallID;

        public Form__SPBZ_OSCORForm()
        {
            FormType = "SPBZ_OSCORForm";
        }

        /// <summary>
        /// This works on the active form, so it must run right after the form is loaded; calling it
        /// again overwrites both static fields.
        /// </summary>
        public static void InitializeForm(string formOSDocNum, string formOSCallID)
        {
            oFormOSDocNum = formOSDocNum;
            oFormOSCallID = formOSCallID;
            SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.ActiveForm;
            var mtxItens = (SAPbouiCOM.Matrix)oForm.Items.Item("mtxItem").Specific;
            var dtItens = oForm.DataSources.DataTables.Item("dtData");

            // The table columns must exist before any matrix column is bound to them. Their names
            // match the matrix column UIDs because CreateChooseFromList binds each column by its
            // own UID.
            dtItens.Columns.Add("#", BoFieldsType.ft_Text, 20);
            dtItens.Columns.Add("colBarCode", BoFieldsType.ft_AlphaNumeric, 16);
            dtItens.Columns.Add("colItemCod", BoFieldsType.ft_AlphaNumeric, 20);
            dtItens.Columns.Add("colItemDes", BoFieldsType.ft_AlphaNumeric, 100);
            dtItens.Columns.Add("colQuantit", BoFieldsType.ft_Quantity, 0);
            dtItens.Columns.Add("colItemCla", BoFieldsType.ft_AlphaNumeric, 1);

            mtxItens.Columns.Item("colIndex").DataBind.Bind("dtData", "#");

            SAPbouiCOM.Column oColumn = null;
            var dataTable = "dtData";
            oColumn = mtxItens.Columns.Item("colBarCode");
            CreateChooseFromList(oForm, oColumn, false, "4", "CFLCBars", dataTable, "CodeBars");

            oColumn = mtxItens.Columns.Item("colItemCod");
            CreateChooseFromList(oForm, oColumn, false, "4", "CLFCodIten", dataTable, "ItemCode");

            oColumn = mtxItens.Columns.Item("colItemDes");
            CreateChooseFromList(oForm, oColumn, false, "4", "CLFDesIten", dataTable, "ItemName");

            oColumn = mtxItens.Columns.Item("colQuantit");
            oColumn.DataBind.Bind("dtData", "colQuantit");
            oColumn = mtxItens.Columns.Item("colItemCla");
            oColumn.DataBind.Bind("dtData", "colItemCla");

            ChooseFromListCollection oCFLs = oForm.ChooseFromLists;
            var conditions = default(Conditions);
            var condition = default(Condition);

            // The conditions read from CFLCBars are also given to the other two lists, so all
            // three offer only records whose CodeBars is not null.
            var oCFL = oCFLs.Item("CFLCBars");
            conditions = oCFL.GetConditions();
            condition = conditions.Add();
            condition.Alias = "CodeBars";
            condition.Operation = BoConditionOperation.co_NOT_NULL;
            oCFL.SetConditions(conditions);

            oCFL = oCFLs.Item("CLFCodIten");
            oCFL.SetConditions(conditions);

            oCFL = oCFLs.Item("CLFDesIten");
            oCFL.SetConditions(conditions);

            string docNumOS = formOSDocNum;

            var rs = (SAPbobsCOM.Recordset)B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // Single quotes in the document number are doubled so the number stays inside one SQL
            // string literal. A null number gives an empty literal.
            string query = $"SELECT * FROM [@SPBZ_ITENS_OS] WHERE U_OSCode = '{docNumOS?.Replace("'", "''")}'";
            rs.DoQuery(query);

            // idx is the zero-based table row, and idx plus one is the displayed "#": three
            // records give rows 0 to 2, numbered 1 to 3.
            var idx = 0;
            while (!rs.EoF)
            {
                dtItens.Rows.Add();
                dtItens.SetValue("#", idx, idx + 1);
                dtItens.SetValue("colBarCode", idx, rs.Fields.Item("U_CodeBars").Value.ToString());
                dtItens.SetValue("colItemCod", idx, rs.Fields.Item("U_ItemCode").Value.ToString());
                dtItens.SetValue("colItemDes", idx, rs.Fields.Item("U_ItemName").Value.ToString());
                dtItens.SetValue("colQuantit", idx, rs.Fields.Item("U_Quantity").Value.ToString());
                dtItens.SetValue("colItemCla", idx, rs.Fields.Item("U_ItemClass").Value.ToString());
                rs.MoveNext();
                idx++;
            }

            mtxItens.LoadFromDataSource();
        }

        /// <summary>
        /// Adds a choose-from-list with the given UID and object type and binds the column to the
        /// table column named after the column's own UID. It then links the list, so a pick fills
        /// the cell from the field named by Alias.
        /// </summary>
        private static void CreateChooseFromList(SAPbouiCOM.Form oForm, SAPbouiCOM.Column oColumn, bool MultiSelection, string CFLOBJType, string CFLUID, string dataTable, string Alias)
        {
            SAPbouiCOM.ChooseFromListCollection oCFLs = null;

            oCFLs = oForm.ChooseFromLists;
            SAPbouiCOM.ChooseFromList oCFL = null;
            SAPbouiCOM.ChooseFromListCreationParams oCFLCreationParams = null;

            oCFLCreationParams = (SAPbouiCOM.ChooseFromListCreationParams)(B1Connections.theAppl.CreateObject(BoCreatableObjectType.cot_ChooseFromListCreationParams));
            oCFLCreationParams.MultiSelection = MultiSelection;
            oCFLCreationParams.ObjectType = CFLOBJType;
            oCFLCreationParams.UniqueID = CFLUID;
            oCFL = oCFLs.Add(oCFLCreationParams);
            oColumn.DataBind.Bind(dataTable, oColumn.UniqueID);

            oColumn.ChooseFromListUID = CFLUID;
            oColumn.ChooseFromListAlias = Alias;
        }

        [B1ListenerAttribute(BoEventTypes.et_FORM_DATA_ADD, false)]
        public virtual void OnAfterFormDataAdd(SAPbouiCOM.BusinessObjectInfo pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;
            SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);
        }
    }
}
