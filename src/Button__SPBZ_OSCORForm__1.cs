/*
 * Saves the item lines of the SPBZ_OSCORForm matrix into the SPBZ_ITENS_OS user object when button
 * "1" is clicked. In update mode the handler first looks in OCLG for an activity of the form's
 * call id whose U_SBZ_Coletor is SEPA, TRAB or CORR; if one exists, the change is refused.
 * Otherwise it validates each visible row and requires one single class value across all rows. It
 * then flushes the matrix and calls GravaItensOS, which replaces the order's stored lines inside
 * one transaction. The form is closed at the end of the handler in every case.
 */
using System;
using SAPbouiCOM;
using B1WizardBase;
using Utils;
using System.Windows.Forms;
using System.Linq;
using SAPbobsCOM;

namespace IntegracaoSync
{
    public class Button__SPBZ_OSCORForm__1 : B1Item
    {
        public Button__SPBZ_OSCORForm__1()
        {
            this.FormType = "SPBZ_OSCORForm";
            this.ItemUID = "1";
        }

        [B1Listener(SAPbouiCOM.BoEventTypes.et_CLICK, false)]
        public virtual void OnAfterClick(SAPbouiCOM.ItemEvent pVal)
        {
            bool BubbleEvent = pVal.ActionSuccess;
            SAPbouiCOM.Form oForm = B1Connections.theAppl.Forms.Item(pVal.FormUID);

            SAPbouiCOM.Item oItem = oForm.Items.Item("1");
            SAPbouiCOM.Button oButton = ((SAPbouiCOM.Button)(oItem.Specific));

            // Only update mode runs the save path; in any other mode the handler goes straight to
            // closing the form.
            if (oForm.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
            {
                SAPbobsCOM.Recordset oRs = (SAPbobsCOM.Recordset)B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                // The call id comes from a static on Form__SPBZ_OSCORForm, and its quotes are
                // doubled before it is placed in the SQL text.
                oRs.DoQuery("SELECT * FROM OCLG S0  WHERE S0.parentId = '" + Form__SPBZ_OSCORForm.oFormOSCallID.Trim().Replace("'", "''") + "' AND S0.parentType = '191'  AND S0.U_SBZ_Coletor IN ('SEPA', 'TRAB', 'CORR')");

                // EoF straight after the query means no matching activity was found, so editing is
                // allowed.
                if (oRs.EoF)
                {
                    try
                    {
                        SAPbouiCOM.Matrix oMtx = ((SAPbouiCOM.Matrix)(oForm.Items.Item("mtxItem").Specific));

                        // Matrix rows are 1-based, so the loop runs from 1 to quant and stores row
                        // i's class at classes[i - 1].
                        int quant = oMtx.VisualRowCount;
                        string[] classes = new string[quant];

                        for (int i = 1; i < quant + 1; i++)
                        {
                            // The negated result of Funcoes.IsEditTextEmpty over the five cells
                            // decides whether a row is rejected. A rejected row shows a message
                            // and throws, the throw skips the save, and the empty catch below
                            // takes it.
                            if (
                                !Funcoes.IsEditTextEmpty(
                                    (SAPbouiCOM.EditText)oMtx.Columns.Item("colBarCode").Cells.Item(i).Specific,
                                    (SAPbouiCOM.EditText)oMtx.Columns.Item("colItemCod").Cells.Item(i).Specific,
                                    (SAPbouiCOM.EditText)oMtx.Columns.Item("colItemDes").Cells.Item(i).Specific,
                                    (SAPbouiCOM.EditText)oMtx.Columns.Item("colQuantit").Cells.Item(i).Specific,
                                    (SAPbouiCOM.EditText)oMtx.Columns.Item("colItemCla").Cells.Item(i).Specific))
                            {
                                B1Connections.theAppl.MessageBox("Todos os campos devem ser preenchidos", 1, "Ok", "", "");

                                throw new Exception("Todos os campos devem ser preenchidos");
                            }

                            classes[i - 1] = ((SAPbouiCOM.EditText)(oMtx.Columns.Item("colItemCla").Cells.Item(i).Specific)).Value;

                        }

                        // Distinct counts the class values: rows classed "P", "P", "S" give two
                        // values and stop the save, while an empty matrix gives zero and passes.
                        var distintos = classes.Distinct();

                        if (distintos.Count() > 1)
                        {
                            B1Connections.theAppl.MessageBox("Não é permitido informar produtos e serviços juntos!", 1, "Ok", "", "");

                            throw new Exception("Não é permitido informar produtos e serviços juntos!");
                        }

                        // GravaItensOS reads the dtData table rather than the matrix cells, so
                        // edits are flushed before it is called.
                        oMtx.FlushToDataSource();

                        GravaItensOS(Form__SPBZ_OSCORForm.oFormOSDocNum, oForm);
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    B1Connections.theAppl.MessageBox("Alteração não permitida para OS já enviada ao coletor!", 1, "Ok", "", "");
                }

                oRs = null;
            }

            oForm.Close();

            oForm = null;

            oItem = null;

            oButton = null;
        }

        /// <summary>
        /// Replaces every SPBZ_ITENS_OS record whose U_OSCode equals formOSDocNum with one record
        /// for each dtData row that has an item code. Codes are "&lt;order&gt;_&lt;row index&gt;":
        /// order "1050", row 2 gives "1050_2". Rows without an item code are skipped, but their
        /// index is still consumed, so codes can have gaps. On any exception it rolls back an open
        /// transaction and shows the message.
        /// </summary>
        public static void GravaItensOS(string formOSDocNum, SAPbouiCOM.Form formItens)
        {
            try
            {
                string osCode = formOSDocNum;

                SAPbobsCOM.CompanyService oCmpSrv = B1Connections.diCompany.GetCompanyService();
                SAPbobsCOM.GeneralService oGeneralService = oCmpSrv.GetGeneralService("SPBZ_ITENS_OS");
                SAPbobsCOM.GeneralData oGeneralData = (SAPbobsCOM.GeneralData)oGeneralService.GetDataInterface(SAPbobsCOM.GeneralServiceDataInterfaces.gsGeneralData);
                SAPbobsCOM.GeneralDataParams oGeneralParams = (SAPbobsCOM.GeneralDataParams)oGeneralService.GetDataInterface(SAPbobsCOM.GeneralServiceDataInterfaces.gsGeneralDataParams);

                SAPbobsCOM.Recordset auxRecordset = null;
                auxRecordset = (SAPbobsCOM.Recordset)B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
                // A null order number becomes an empty string in this query only. osCode stays
                // null for the records written, which then get codes such as "_0".
                string strSql = "SELECT * FROM [@SPBZ_ITENS_OS] WHERE U_OSCode = '" + (osCode ?? "").Replace("'", "''") + "'";
                auxRecordset.DoQuery(strSql);

                // Deletion happens before any add, so new codes built from row indexes cannot
                // clash with old records; one transaction keeps the old records if an add fails.
                B1Connections.diCompany.StartTransaction();
                // Each stored line is deleted by its Code through the general service, inside the
                // transaction.
                while (!auxRecordset.EoF)
                {
                    oGeneralParams.SetProperty("Code", ((auxRecordset.Fields.Item("Code")).Value).ToString().Trim());
                    oGeneralService.Delete(oGeneralParams);
                    auxRecordset.MoveNext();
                }

                SAPbouiCOM.DataTable dt = formItens.DataSources.DataTables.Item("dtData");

                int quant = dt.Rows.Count;

                if (quant > 0)
                {
                    for (int i = 0; i < quant; i++)
                    {
                        if (!string.IsNullOrEmpty((dt.GetValue("colItemCod", i)).ToString().Trim()))
                        {
                            // A new service and data interface are fetched for each row, so each
                            // Add receives a new GeneralData instead of the previous row's object.
                            oGeneralService = null;
                            oGeneralData = null;
                            oGeneralParams = null;

                            oGeneralService = oCmpSrv.GetGeneralService("SPBZ_ITENS_OS");
                            oGeneralData = (SAPbobsCOM.GeneralData)oGeneralService.GetDataInterface(SAPbobsCOM.GeneralServiceDataInterfaces.gsGeneralData);
                            oGeneralParams = (SAPbobsCOM.GeneralDataParams)oGeneralService.GetDataInterface(SAPbobsCOM.GeneralServiceDataInterfaces.gsGeneralDataParams);

                            oGeneralData.SetProperty("Code", osCode + "_" + i.ToString());
                            oGeneralData.SetProperty("U_CodeBars", (dt.GetValue("colBarCode", i)).ToString().Trim());
                            oGeneralData.SetProperty("U_ItemCode", (dt.GetValue("colItemCod", i)).ToString().Trim());
                            oGeneralData.SetProperty("U_ItemName", (dt.GetValue("colItemDes", i)).ToString().Trim());
                            // The quantity is stored as the trimmed text of the table value.
                            oGeneralData.SetProperty("U_Quantity", (dt.GetValue("colQuantit", i)).ToString().Trim());
                            oGeneralData.SetProperty("U_ItemClass", (dt.GetValue("colItemCla", i)).ToString().Trim());
                            oGeneralData.SetProperty("U_OSCode", osCode);
                            oGeneralService.Add(oGeneralData);
                        }
                    }
                }

                // The commit is reached only after every delete and add has returned without
                // throwing.
                B1Connections.diCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_Commit);
            }
            catch (Exception ex)
            {
                // InTransaction is checked because the exception may come before StartTransaction,
                // for example from the lookup query.
                if (B1Connections.diCompany.InTransaction)
                    B1Connections.diCompany.EndTransaction(SAPbobsCOM.BoWfTransOpt.wf_RollBack);
                B1Connections.theAppl.MessageBox(ex.Message, 1, "Ok", "", "");
            }
        }
    }
}
