// Stand-in for the DI API's enumerations that the add-on uses (object type numbers as in Business One).
namespace SAPbobsCOM
{
    /// <summary>
    /// Only the object types this stub serves appear here; the DI API enumeration has many more
    /// members.
    /// </summary>
    public enum BoObjectTypes
    {
        oDeliveryNotes = 15, oContacts = 33, oStockTransfer = 67, oDrafts = 112, oQueryCategories = 134,
        oUserQueries = 110, oUserFields = 152, oUserTables = 153, oFormattedSearches = 170,
        oCustomerEquipmentCards = 176, oServiceCalls = 191, oUserObjectsMD = 206, BoRecordset = 300
    }
    public enum BoYesNoEnum { tNO = 0, tYES = 1 }
    public enum BoWfTransOpt { wf_RollBack = 0, wf_Commit = 1 }
    public enum BoDurations { du_Seconds = 0, du_Minuts = 1, du_Hours = 2, du_Days = 3 }
    public enum BoMsgPriorities { pr_Low = 0, pr_Normal = 1, pr_High = 2 }
    public enum BoActivities { cn_Conversation = 0, cn_Meeting = 1, cn_Task = 2, cn_Note = 3, cn_Other = 4 }
    public enum BoUDOObjType { boud_MasterData = 1, boud_Document = 3 }
    public enum BoUTBTableType { bott_NoObject = 0, bott_MasterData = 1, bott_MasterDataLines = 2, bott_Document = 3, bott_DocumentLines = 4, bott_NoObjectAutoIncrement = 5 }
    public enum BoFieldTypes { db_Alpha = 0, db_Memo = 1, db_Numeric = 2, db_Date = 3, db_Float = 4 }
    public enum BoFldSubTypes { st_None = 0, st_Address = 63, st_Phone = 35, st_Time = 84, st_Rate = 82, st_Sum = 83, st_Price = 80, st_Quantity = 81, st_Percentage = 37, st_Link = 66, st_Image = 73 }
    public enum BoFormattedSearchActionEnum { bofsa_None = 0, bofsa_Validation = 1, bofsa_QueryLoad = 2 }
    public enum BoXmlExportTypes { xet_AllNodes = 0, xet_ValidNodesOnly = 1, xet_NodesAsProperties = 2, xet_ExportImportMode = 3 }
    public enum GeneralServiceDataInterfaces { gsGeneralData = 0, gsGeneralDataParams = 1 }
    public enum BoSvcEpxDocTypes { sedt_Delivery = 15, sedt_Return = 16, sedt_Invoice = 13, sedt_CreditMemo = 14 }
}
