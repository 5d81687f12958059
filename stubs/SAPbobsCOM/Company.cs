// Stand-in for the DI API's Company: the connection to the SQLite company database, its business
// objects, transactions, last error and new object key, and the user tables/fields XML import.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Mono.Data.Sqlite;

namespace SAPbobsCOM
{
    // A DI API failure with its error code (-2035: already exists).
    class DiException : Exception
    {
        public int Code { get; }
        public DiException(int code, string message) : base(message) { Code = code; }
    }

    public class Company
    {
        static int errorCode;
        static string errorText = "", newKey = "";

        /// <summary>
        /// A fixed number whatever database is connected, unlike the DI API, where this version
        /// comes from the connected company.
        /// </summary>
        public int Version => 930000;
        /// <summary>
        /// Nothing here reads this setting, so it changes no output; in the DI API it sets the XML
        /// layout of objects that are exported or saved as XML.
        /// </summary>
        public BoXmlExportTypes XmlExportType { get; set; }
        public UserTables UserTables { get; } = new UserTables();
        public bool InTransaction => CompanyDb.Transaction != null;

        internal int ConnectTo(string connectionString)
        {
            try
            {
                var conn = new SqliteConnection(connectionString);
                conn.Open();
                CompanyDb.Connection = conn;
                Schema.Create();
                return 0;
            }
            catch (Exception e)
            {
                CompanyDb.Connection = null;
                return Fail(-1, e.Message);
            }
        }

        /// <summary>
        /// Only the types listed here give an object; any other type, oUserTables among them,
        /// throws NotSupportedException, unlike the DI API, which returns a business object for
        /// each of its types.
        /// </summary>
        public object GetBusinessObject(BoObjectTypes type)
        {
            switch (type)
            {
                case BoObjectTypes.BoRecordset: return new Recordset();
                case BoObjectTypes.oServiceCalls: return new ServiceCalls();
                case BoObjectTypes.oContacts: return new Contacts();
                case BoObjectTypes.oDeliveryNotes: return new Documents("ODLN", "DLN1", type);
                case BoObjectTypes.oDrafts: return new Documents("ODRF", "DRF1", type);
                case BoObjectTypes.oStockTransfer: return new StockTransfer();
                case BoObjectTypes.oCustomerEquipmentCards: return new CustomerEquipmentCards();
                case BoObjectTypes.oUserFields: return new UserFieldsMD();
                case BoObjectTypes.oUserObjectsMD: return new UserObjectsMD();
                case BoObjectTypes.oQueryCategories: return new QueryCategories();
                case BoObjectTypes.oUserQueries: return new UserQueries();
                case BoObjectTypes.oFormattedSearches: return new FormattedSearches();
            }
            throw new NotSupportedException("Business object " + type);
        }

        public CompanyService GetCompanyService() => new CompanyService();

        public void StartTransaction()
        {
            if (InTransaction) throw new InvalidOperationException("Transaction already started");
            CompanyDb.Transaction = CompanyDb.Connection.BeginTransaction();
        }

        public void EndTransaction(BoWfTransOpt option)
        {
            var t = CompanyDb.Transaction ?? throw new InvalidOperationException("No active transaction");
            CompanyDb.Transaction = null;
            if (option == BoWfTransOpt.wf_Commit) t.Commit(); else t.Rollback();
        }

        public string GetLastErrorDescription() => errorText;
        public string GetNewObjectKey() => newKey;

        // Runs one DI operation: 0 and its new key on success, else the error code and message.
        internal static int Run(Func<object> action)
        {
            try
            {
                object key = action();
                errorCode = 0; errorText = "";
                if (key != null) newKey = key.ToString();
                return 0;
            }
            catch (DiException e) { return Fail(e.Code, e.Message); }
            catch (Exception e) { return Fail(-1, e.Message); }
        }

        static int Fail(int code, string message)
        {
            errorCode = code; errorText = message;
            return code;
        }

        // User tables and fields XML (src/tables.xml, fields.xml): one <BO> per element.
        static XElement Element(string file, int index) =>
            XDocument.Load(Path.GetFullPath(file.Replace('\\', '/'))).Root.Elements("BO").ElementAt(index);

        public int GetXMLelementCount(string file) =>
            XDocument.Load(Path.GetFullPath(file.Replace('\\', '/'))).Root.Elements("BO").Count();

        public BoObjectTypes GetXMLobjectType(string file, int index) =>
            (BoObjectTypes)(int)Element(file, index).Element("AdmInfo").Element("Object");

        public object GetBusinessObjectFromXML(string file, int index)
        {
            var bo = Element(file, index);
            switch (GetXMLobjectType(file, index))
            {
                case BoObjectTypes.oUserTables:
                    var t = bo.Element("OUTB").Element("row");
                    return new UserTablesMD
                    {
                        TableName = (string)t.Element("TableName"),
                        TableDescription = (string)t.Element("Descr"),
                        TableType = (BoUTBTableType)((int?)t.Element("ObjectType") ?? 0)
                    };
                case BoObjectTypes.oUserFields:
                    var f = bo.Element("CUFD").Element("row");
                    string edit = (string)f.Element("EditType") ?? "";
                    var md = new UserFieldsMD
                    {
                        TableName = (string)f.Element("TableID"),
                        Name = (string)f.Element("AliasID"),
                        Description = (string)f.Element("Descr"),
                        Type = UserFieldsMD.TypeOf((string)f.Element("TypeID")),
                        SubType = edit == "" ? BoFldSubTypes.st_None : (BoFldSubTypes)edit[0],
                        EditSize = (int?)f.Element("EditSize") ?? 0,
                        DefaultValue = (string)f.Element("Dflt") ?? ""
                    };
                    foreach (var v in bo.Elements("UFD1").Elements("row"))
                    {
                        md.ValidValues.Value = (string)v.Element("FldValue");
                        md.ValidValues.Description = (string)v.Element("Descr");
                        md.ValidValues.Add();
                    }
                    return md;
            }
            throw new NotSupportedException("XML object " + GetXMLobjectType(file, index));
        }
    }

    public class CompanyService
    {
        public AdminInfo GetAdminInfo() => new AdminInfo
        {
            EnableBranches = CompanyDb.Scalar("SELECT MltpBrnchs FROM OADM LIMIT 1") as string == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO
        };

        public GeneralService GetGeneralService(string udoCode) => new GeneralService(udoCode);
    }

    public class AdminInfo
    {
        public BoYesNoEnum EnableBranches { get; set; }
    }
}
