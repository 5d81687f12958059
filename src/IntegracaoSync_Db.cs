/*
 * Prepares the company database and the client menus when this database class is built. The
 * constructor adds the Blink menus first. It drops the OCLG SBZ_Coletor user field when that field
 * has one to three valid values. If table SPBZ_SETUP is missing or the field was dropped, it
 * creates user tables and fields from XML files and two UDOs under a progress bar. It then
 * registers or refreshes saved queries and links them as formatted searches to form items, adding
 * more of them when Funcoes.IsMultiFilial returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace IntegracaoSync
{
    public class IntegracaoSync_Db : B1WizardBase.B1Db
    {
        /// <summary>
        /// Created in the constructor only around table and field creation; CreateFromXML writes to
        /// it and would throw NullReferenceException if it were called while this is still null.
        /// </summary>
        SAPbouiCOM.ProgressBar oPrg = null;
        public IntegracaoSync_Db()
        {
            this.AddMenus();

            //Validação de campos - versões anteriores foram criados campos com tamanho maior, exclui-los e recriar
            SAPbobsCOM.Recordset rs = (B1WizardBase.B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset) as SAPbobsCOM.Recordset);
            // The join with UFD1 yields one row per valid value of the field, so RecordCount is
            // the number of valid values, not the number of fields.
            rs.DoQuery("SELECT T0.FieldId FROM CUFD T0 INNER JOIN UFD1 T1 ON T0.FieldID = T1.FieldID AND T0.TableID = T1.TableID WHERE T0.TableId = 'OCLG' AND T0.AliasID = 'SBZ_Coletor'");
            // A count of zero (no field, or no valid values) leaves every field as it is.
            bool bRecriar = false;
            // Only one to three valid values lead to removal; four rows, for example, skip the
            // block and the field is kept. FieldId is read from the first row, and int.Parse
            // throws FormatException if it is not an integer.
            if (rs.RecordCount > 0 && rs.RecordCount <= 3)
            {
                string vRetorno = rs.Fields.Item(0).Value.ToString().Trim();
                rs = null;
                SAPbobsCOM.UserFieldsMD oUserFieldsMD = (SAPbobsCOM.UserFieldsMD)B1WizardBase.B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserFields);
                if (oUserFieldsMD.GetByKey("OCLG", int.Parse(vRetorno)) == true)
                    bRecriar = oUserFieldsMD.Remove() == 0;
                // The five-second wait runs whenever the block is entered, whether or not anything
                // was removed.
                System.Threading.Thread.Sleep(5000);
            }
            // Drops the remaining recordset reference and forces a collection so the runtime can
            // release the COM wrapper before the next query.
            rs = null;
            GC.Collect();


            //Valida Campos/Tabelas
            rs = (B1WizardBase.B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset) as SAPbobsCOM.Recordset);
            rs.DoQuery("SELECT TableName FROM OUTB WHERE TableName = 'SPBZ_SETUP'");
            // The check looks for the SPBZ_SETUP table. Once it exists, tables, fields and objects
            // are only created again when the field above was removed, so that it is recreated.
            if (rs.RecordCount == 0 || bRecriar)
            {
                rs = null;
                GC.Collect();

                // The progress bar has a maximum of 400; CreateFromXML advances it by one step for
                // each table or field it reads.
                oPrg = B1WizardBase.B1Connections.theAppl.StatusBar.CreateProgressBar("Criando campos de usuário", 400, true);
                try
                {
                    //Campos e tabelas de Usuário
                    this.CreateFromXML("tables.xml");
                    this.CreateFromXML("fields.xml");


                    GC.Collect();
                    // Ten-second pause between creating the metadata and registering the UDOs on
                    // those tables.
                    System.Threading.Thread.Sleep(10000);

                    //Cria UDO Kit Ideal
                    CreateUDO("SPBZ_KITIDEAL", "SPBZ_KITIDEAL", SAPbobsCOM.BoUDOObjType.boud_Document, "SPBZ_KITIDEAL",
                        SAPbobsCOM.BoYesNoEnum.tYES, SAPbobsCOM.BoYesNoEnum.tYES, SAPbobsCOM.BoYesNoEnum.tNO, SAPbobsCOM.BoYesNoEnum.tYES,
                        new string[6, 2] { { "Code", "Code" }, { "Name", "Name" }, { "U_FaixHr", "Faixa em horas(até)" }, { "U_Item", "Item" }, { "U_Qtd", "Quantidade" }, { "U_TpCham", "Tipo chamado" } },
                        new string[0] { });

                    //Cria UDO Itens OS
                    CreateUDO("SPBZ_ITENS_OS", "SPBZ_ITENS_OS", SAPbobsCOM.BoUDOObjType.boud_Document, "SPBZ_ITENS_OS",
                    SAPbobsCOM.BoYesNoEnum.tYES, SAPbobsCOM.BoYesNoEnum.tYES, SAPbobsCOM.BoYesNoEnum.tNO, SAPbobsCOM.BoYesNoEnum.tYES,
                    new string[2, 2] { { "Code", "Code" }, { "Name", "Name" } },
                    new string[0] { });
                }
                catch (Exception ex)
                {
                    // An exception from any step skips the remaining creation steps in the try
                    // block. CreateUDO shows its own DI errors on the status bar and does not
                    // throw for them.
                    B1WizardBase.B1Connections.theAppl.StatusBar.SetText("Erro criando campos de usuário. Detalhes: " + ex.Message, SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    // Stop runs in finally, so the progress bar is removed on both the normal path
                    // and the error path.
                    oPrg.Stop();
                }
            }


            //Criar consulta customizada
            string query;
            string error;

            // The query and formatted-search steps run on every construction, not only after
            // creation, because CreateCF reuses and updates existing entries. This call links the
            // query to item U_SBZ_Oper of form 134 with column -1.
            query = "SELECT cast(USERID as varchar) + ' - ' + U_NAME FROM OUSR WHERE GROUPS<>99 ORDER BY U_NAME";
            error = CreateCF("Operadores", query, "134", "U_SBZ_Oper", "-1");
            if (error != string.Empty)
            {
                B1WizardBase.B1Connections.theAppl.StatusBar.SetText("Erro criando consulta formatada. Detalhes: " + error, SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                System.Threading.Thread.Sleep(2000);
            }


            query = "SELECT WhsCode + ' - ' + WhsName FROM OWHS WHERE Inactive='N' ORDER BY WhsName";
            error = CreateCF("Depósitos", query, "134", "U_SBZ_Dep", "-1");
            if (error != string.Empty)
            {
                B1WizardBase.B1Connections.theAppl.StatusBar.SetText("Erro criando consulta formatada. Detalhes: " + error, SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                System.Threading.Thread.Sleep(2000);
            }


            query = "SELECT OcrCode + ' - ' + OcrName FROM OOCR WHERE DimCode=4 AND Active='Y' ORDER BY OcrName";
            // Unlike the calls above, this one targets column U_SBZ_RDist of item "3" on form
            // 8010, so the formatted search is matched on all three values.
            error = CreateCF("Regra distribuição", query, "8010", "3", "U_SBZ_RDist");
            if (error != string.Empty)
            {
                B1WizardBase.B1Connections.theAppl.StatusBar.SetText("Erro criando consulta formatada. Detalhes: " + error, SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }


            //Consultas para multifilial
            if (Utils.Funcoes.IsMultiFilial())
            {
                query = "SELECT cast(USERID as varchar) + ' - ' + U_NAME FROM OUSR WHERE GROUPS<>99 ORDER BY U_NAME";
                error = CreateCF("Operadores", query, "80300", "3", "U_SBZ_Oper");
                if (error != string.Empty)
                {
                    B1WizardBase.B1Connections.theAppl.StatusBar.SetText("Erro criando consulta formatada. Detalhes: " + error, SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    System.Threading.Thread.Sleep(2000);
                }


                query = "SELECT WhsCode + ' - ' + WhsName FROM OWHS WHERE Inactive='N' ORDER BY WhsName";
                error = CreateCF("Depósitos", query, "80300", "3", "U_SBZ_Dep");
                if (error != string.Empty)
                {
                    B1WizardBase.B1Connections.theAppl.StatusBar.SetText("Erro criando consulta formatada. Detalhes: " + error, SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    System.Threading.Thread.Sleep(2000);
                }

                query = "select cast(BPLId as varchar) + ' - ' + BPLName from OBPL where Disabled='N' order by BPLId";
                // Filiais is a new query name, so the first run creates it in the add-in's
                // category before linking it to U_SBZ_BPLId on form 60150.
                error = CreateCF("Filiais", query, "60150", "U_SBZ_BPLId", "-1");
                if (error != string.Empty)
                {
                    B1WizardBase.B1Connections.theAppl.StatusBar.SetText("Erro criando consulta formatada. Detalhes: " + error, SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    System.Threading.Thread.Sleep(2000);
                }
            }
        }

        /// <summary>
        /// Adds popup "mnuSync" at position 13 under menu "43520", then five string entries under
        /// it at positions 0 to 4, and sets the popup's icon to Icone.bmp from the application's
        /// startup folder.
        /// </summary>
        private void AddMenus()
        {
            SPBZ_Functions.UIFunctions uiFunctions = new SPBZ_Functions.UIFunctions();
            uiFunctions.CreateSubMenu("43520", SAPbouiCOM.BoMenuType.mt_POPUP, "mnuSync", "Integração Blink", 13);
            uiFunctions.CreateSubMenu("mnuSync", SAPbouiCOM.BoMenuType.mt_STRING, "mnuGerArq", "Gerar arquivos", 0);
            uiFunctions.CreateSubMenu("mnuSync", SAPbouiCOM.BoMenuType.mt_STRING, "mnuConfKits", "Configuração de kits", 1);
            uiFunctions.CreateSubMenu("mnuSync", SAPbouiCOM.BoMenuType.mt_STRING, "mnuConfAuto", "Configuração de automação", 2);
            uiFunctions.CreateSubMenu("mnuSync", SAPbouiCOM.BoMenuType.mt_STRING, "mnuConfHor", "Conferência de horímetro", 3);
            uiFunctions.CreateSubMenu("mnuSync", SAPbouiCOM.BoMenuType.mt_STRING, "mnuConfOsHor", "Conferência de OS, itens e horímetro", 4);

            B1WizardBase.B1Connections.theAppl.Menus.Item("mnuSync").Image = Application.StartupPath + "\\Icone.bmp";
        }

        /*
         * 
         * Funções de criação de campos de Usuário
         * 
         */
        private bool CreateFromXML(string sXml)
        {
            // Reads each element of the DI XML file by index and adds only user tables and user
            // fields; any other object type is skipped. errCode keeps only the last Add result:
            // with three elements where the second fails and the third returns 0, the method
            // returns true. -2035 also counts as success, and a file with no elements returns
            // true.
            int elementCount = B1WizardBase.B1Connections.diCompany.GetXMLelementCount(sXml);
            int errCode = 0;
            int i;
            for (i = 0; i <= elementCount - 1; i++)
            {
                B1WizardBase.B1Connections.diCompany.XmlExportType = SAPbobsCOM.BoXmlExportTypes.xet_ExportImportMode;
                switch (B1WizardBase.B1Connections.diCompany.GetXMLobjectType(sXml, i))
                {
                    case SAPbobsCOM.BoObjectTypes.oUserTables:
                        SAPbobsCOM.UserTablesMD oUserTablesMD = (SAPbobsCOM.UserTablesMD)B1WizardBase.B1Connections.diCompany.GetBusinessObjectFromXML(sXml, i);
                        oPrg.Text = "Criando " + oUserTablesMD.TableName;
                        oPrg.Value = oPrg.Value + 1;
                        errCode = oUserTablesMD.Add();
                        oUserTablesMD = null;
                        GC.Collect();
                        break;
                    case SAPbobsCOM.BoObjectTypes.oUserFields:
                        SAPbobsCOM.UserFieldsMD oUserFieldsMD = (SAPbobsCOM.UserFieldsMD)B1WizardBase.B1Connections.diCompany.GetBusinessObjectFromXML(sXml, i);
                        oPrg.Text = "Criando " + oUserFieldsMD.Name;
                        oPrg.Value = oPrg.Value + 1;
                        errCode = oUserFieldsMD.Add();
                        oUserFieldsMD = null;
                        GC.Collect();
                        break;
                }
            }

            if (errCode == 0)
                return true;
            else if (errCode == -2035)
                return true;
            else
                return false;
        }

        //Cria UDO
        private void CreateUDO(string sCode, string sName, SAPbobsCOM.BoUDOObjType oType, string sTableName,
            SAPbobsCOM.BoYesNoEnum CanFind, SAPbobsCOM.BoYesNoEnum CanDelete, SAPbobsCOM.BoYesNoEnum CanCancel, SAPbobsCOM.BoYesNoEnum CanLog, string[,] sFindColumns, string[] sChildTable)
        {

            // Builds one UDO definition from the arguments and adds it. Failures are shown on the
            // status bar instead of being returned.
            SAPbobsCOM.UserObjectsMD oUserObjectMD = (SAPbobsCOM.UserObjectsMD)B1WizardBase.B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserObjectsMD);

            oUserObjectMD.Code = sCode;
            oUserObjectMD.Name = sName;
            oUserObjectMD.ObjectType = oType;
            oUserObjectMD.TableName = sTableName;
            oUserObjectMD.CanFind = CanFind;
            oUserObjectMD.CanDelete = CanDelete;
            oUserObjectMD.CanCancel = CanCancel;
            oUserObjectMD.CanLog = CanLog;

            // GetUpperBound(0) is the last row index, so a [6,2] array gives rows 0 to 5. Each row
            // fills the current find-column line with trimmed values, and Add then appends it. An
            // empty child array has upper bound -1, so its loop does not run.
            for (int i = 0; i <= sFindColumns.GetUpperBound(0); ++i)
            {
                oUserObjectMD.FindColumns.ColumnAlias = sFindColumns[i, 0].Trim();
                oUserObjectMD.FindColumns.ColumnDescription = sFindColumns[i, 1].Trim();
                oUserObjectMD.FindColumns.Add();
            }

            for (int i = 0; i <= sChildTable.GetUpperBound(0); ++i)
            {
                oUserObjectMD.ChildTables.TableName = sChildTable[i];
                oUserObjectMD.ChildTables.Add();
            }

            int iRet = oUserObjectMD.Add();
            // -2035: the object already exists.
            if (iRet != 0 && iRet != -2035)
                B1WizardBase.B1Connections.theAppl.StatusBar.SetText("Erro criando objeto " + sCode + ". Detalhes: " + B1WizardBase.B1Connections.diCompany.GetLastErrorDescription(), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);

            GC.Collect();
        }

        //Cria consulta formatada
        private string CreateCF(string nomeQuery, string query, string formID, string itemID, string columnID)
        {
            // Returns an empty string on success; otherwise it returns the DI error text of the
            // last failing step, because each failure overwrites returnValue. An empty column
            // becomes "-1" so that the CSHS lookup and the saved ColumnID use the same value; a
            // null columnID is not replaced.
            if (columnID == "")
                columnID = "-1";
            string sAppName = System.Reflection.Assembly.GetEntryAssembly().GetName().Name;
            string returnValue = "";
            int iCat = -1;
            int idQuery = 0;

            string nomePai = sAppName;

            SAPbobsCOM.Recordset rs = (B1WizardBase.B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset) as SAPbobsCOM.Recordset);
            // Queries are filed in a category named after the entry assembly. Single quotes are
            // doubled before any value goes into a SQL literal, here and in the later lookups.
            rs.DoQuery("SELECT \"CategoryId\" FROM OQCN WHERE \"CatName\" = '" + nomePai.Replace("'", "''") + "'");
            if (rs.RecordCount == 0)  //Se não existir pasta cria pasta
            {
                SAPbobsCOM.QueryCategories oQC = (B1WizardBase.B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oQueryCategories) as SAPbobsCOM.QueryCategories);
                oQC.Name = nomePai;
                if (oQC.Add() == 0)
                {
                    SAPbobsCOM.Recordset rs2 = (B1WizardBase.B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset) as SAPbobsCOM.Recordset);
                    // The new category's id is taken as the highest CategoryId in OQCN after the
                    // Add. If the Add fails, iCat stays -1, and that value is still used as the
                    // category of a new query.
                    rs2.DoQuery("SELECT TOP 1 \"CategoryId\" FROM OQCN ORDER BY \"CategoryId\" DESC");
                    iCat = System.Convert.ToInt32(rs2.Fields.Item("CategoryId").Value);
                }
                else
                    returnValue = B1WizardBase.B1Connections.diCompany.GetLastErrorDescription();
            }
            else
            {
                iCat = System.Convert.ToInt32(rs.Fields.Item("CategoryId").Value);
            }


            //Cria consulta somente se não existe uma com mesmo nome
            SAPbobsCOM.Recordset rs1 = (B1WizardBase.B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset) as SAPbobsCOM.Recordset);
            // Queries are matched on QName alone, across all categories; the id of a new query is
            // then read as the highest IntrnalKey.
            rs1.DoQuery("SELECT \"IntrnalKey\" FROM OUQR WHERE \"QName\" = '" + nomeQuery.Replace("'", "''") + "'");
            if (rs1.RecordCount == 0)
            {
                SAPbobsCOM.UserQueries oUQ = (B1WizardBase.B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserQueries) as SAPbobsCOM.UserQueries);
                oUQ.Query = query;
                oUQ.QueryCategory = iCat;
                oUQ.QueryDescription = nomeQuery;

                if (oUQ.Add() == 0)
                {
                    SAPbobsCOM.Recordset rs2 = (B1WizardBase.B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset) as SAPbobsCOM.Recordset);
                    rs2.DoQuery("SELECT TOP 1 \"IntrnalKey\" FROM OUQR ORDER BY \"IntrnalKey\" DESC");
                    idQuery = System.Convert.ToInt32(rs2.Fields.Item("IntrnalKey").Value);
                }
                else
                    returnValue = B1WizardBase.B1Connections.diCompany.GetLastErrorDescription();
            }
            else
            {
                idQuery = System.Convert.ToInt32(rs1.Fields.Item("IntrnalKey").Value);

                SAPbobsCOM.UserQueries oUQ = (B1WizardBase.B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oUserQueries) as SAPbobsCOM.UserQueries);
                // GetByKey needs both the query id and the category. A same-named query in another
                // category is therefore linked as it is, without its text being updated, and the
                // Update result is not checked.
                if (oUQ.GetByKey(idQuery, iCat))
                {
                    oUQ.Query = query;
                    oUQ.QueryDescription = nomeQuery;
                    oUQ.Update();
                }
            }


            // idQuery stays 0 when a new query could not be added, and then no formatted search is
            // created or changed.
            if (idQuery > 0)
            {
                SAPbobsCOM.Recordset rs2 = (B1WizardBase.B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset) as SAPbobsCOM.Recordset);
                // An existing formatted search is found by form, item and column, for example
                // 8010, 3 and U_SBZ_RDist for the distribution-rule query. A match is updated in
                // place with the same settings as a new entry; with no match, a new one is added.
                rs2.DoQuery("SELECT \"IndexID\" FROM CSHS WHERE \"FormID\" = '" + formID.Replace("'", "''") + "' AND \"ItemID\"='" + itemID.Replace("'", "''") + "' AND \"ColID\"='" + columnID.Replace("'", "''") + "' ");
                SAPbobsCOM.FormattedSearches oFS = (B1WizardBase.B1Connections.diCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oFormattedSearches) as SAPbobsCOM.FormattedSearches);

                int retorno = 0;
                if (rs2.RecordCount == 0)  //Cria consulta formatada se não existe
                {

                    oFS.FormID = formID;
                    oFS.ItemID = itemID;
                    oFS.Action = SAPbobsCOM.BoFormattedSearchActionEnum.bofsa_QueryLoad;
                    oFS.ColumnID = columnID;
                    oFS.QueryID = idQuery;
                    oFS.Refresh = SAPbobsCOM.BoYesNoEnum.tNO;
                    oFS.ForceRefresh = SAPbobsCOM.BoYesNoEnum.tNO;
                    oFS.ByField = SAPbobsCOM.BoYesNoEnum.tNO;

                    retorno = oFS.Add();
                    if (retorno != 0)
                        returnValue = B1WizardBase.B1Connections.diCompany.GetLastErrorDescription();
                }
                else
                {   //Atualiza consulta
                    oFS.GetByKey(Convert.ToInt32(rs2.Fields.Item("IndexID").Value));

                    oFS.FormID = formID;
                    oFS.ItemID = itemID;
                    oFS.Action = SAPbobsCOM.BoFormattedSearchActionEnum.bofsa_QueryLoad;
                    oFS.ColumnID = columnID;
                    oFS.QueryID = idQuery;
                    oFS.Refresh = SAPbobsCOM.BoYesNoEnum.tNO;
                    oFS.ForceRefresh = SAPbobsCOM.BoYesNoEnum.tNO;
                    oFS.ByField = SAPbobsCOM.BoYesNoEnum.tNO;

                    retorno = oFS.Update();
                    if (retorno != 0)
                        returnValue = B1WizardBase.B1Connections.diCompany.GetLastErrorDescription();
                }

                oFS = null;
                GC.Collect();
            }

            return returnValue;
        }
    }
}
