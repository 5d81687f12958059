// Stand-in for the DI API's metadata objects (user tables, user fields, UDOs, query categories,
// user queries, formatted searches): they create the tables/columns and the rows of OUTB, CUFD,
// UFD1, OUDO, OQCN, OUQR and CSHS.
using System;
using System.Collections.Generic;
using System.Data;

namespace SAPbobsCOM
{
    public class UserTablesMD
    {
        public string TableName { get; set; }
        public string TableDescription { get; set; }
        public BoUTBTableType TableType { get; set; }

        /// <summary>
        /// Every table type gets the same three columns here. In Business One, a table with no
        /// object has only Code and Name, and master data and document tables also get their
        /// object's system columns.
        /// </summary>
        public int Add() => Company.Run(() =>
        {
            string name = TableName.TrimStart('@');
            if (CompanyDb.Scalar("SELECT 1 FROM OUTB WHERE TableName = @p0", name) != null || CompanyDb.Columns("@" + name).Rows.Count > 0)
                throw new DiException(-2035, "Tabela já existe: " + name);
            CompanyDb.Execute($"CREATE TABLE {CompanyDb.Quote("@" + name)} (Code TEXT UNIQUE, Name TEXT, DocEntry INTEGER)");
            CompanyDb.Execute("INSERT INTO OUTB (TableName, Descr, ObjectType) VALUES (@p0, @p1, @p2)", name, TableDescription, (int)TableType);
            CompanyDb.SchemaChanged();
            return name;
        });
    }

    public class ValidValuesMD
    {
        internal readonly List<string[]> Values = new List<string[]>();
        public string Value { get; set; }
        public string Description { get; set; }
        public int Count => Values.Count;
        public void Add() { Values.Add(new[] { Value, Description }); Value = Description = null; }
    }

    public class UserFieldsMD
    {
        static readonly string types = "AMNDB";
        int fieldID = -1;

        public string TableName { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public BoFieldTypes Type { get; set; }
        public BoFldSubTypes SubType { get; set; }
        public int EditSize { get; set; }
        public string DefaultValue { get; set; } = "";
        public ValidValuesMD ValidValues { get; private set; } = new ValidValuesMD();
        public int FieldID => fieldID;

        internal static BoFieldTypes TypeOf(string typeID) => (BoFieldTypes)Math.Max(0, types.IndexOf((typeID + "A")[0]));

        string Declared() =>
            Type == BoFieldTypes.db_Alpha || Type == BoFieldTypes.db_Memo ? "TEXT"
            : Type == BoFieldTypes.db_Numeric || (Type == BoFieldTypes.db_Date && SubType == BoFldSubTypes.st_Time) ? "INTEGER"
            : Type == BoFieldTypes.db_Date ? "DATE" : "REAL";

        public bool GetByKey(string tableName, int fieldID)
        {
            var dt = CompanyDb.Query("SELECT * FROM CUFD WHERE TableID = @p0 AND FieldID = @p1", tableName, fieldID);
            if (dt.Rows.Count == 0) return false;
            var r = dt.Rows[0];
            this.fieldID = fieldID;
            TableName = tableName; Name = (string)r["AliasID"]; Description = (string)r["Descr"];
            Type = TypeOf((string)r["TypeID"]);
            string edit = r["EditType"] as string ?? "";
            SubType = edit == "" ? BoFldSubTypes.st_None : (BoFldSubTypes)edit[0];
            EditSize = r["EditSize"] is int n ? n : 0;
            DefaultValue = r["Dflt"] as string ?? "";
            ValidValues = new ValidValuesMD();
            foreach (DataRow v in CompanyDb.Query("SELECT FldValue, Descr FROM UFD1 WHERE TableID = @p0 AND FieldID = @p1 ORDER BY IndexID", tableName, fieldID).Rows)
                ValidValues.Values.Add(new[] { (string)v[0], v[1] as string });
            return true;
        }

        public int Add() => Company.Run(() =>
        {
            string column = "U_" + Name;
            var columns = CompanyDb.ColumnTypes(TableName);
            if (columns.Count == 0) throw new DiException(-1, "Tabela não existe: " + TableName);
            if (columns.ContainsKey(column)) throw new DiException(-2035, "Campo já existe: " + TableName + "." + column);
            CompanyDb.Execute($"ALTER TABLE {CompanyDb.Quote(TableName)} ADD COLUMN {CompanyDb.Quote(column)} {Declared()}");
            int id = Convert.ToInt32(CompanyDb.Scalar("SELECT IFNULL(MAX(FieldID) + 1, 0) FROM CUFD WHERE TableID = @p0", TableName));
            CompanyDb.Execute("INSERT INTO CUFD (TableID, FieldID, AliasID, Descr, TypeID, EditType, EditSize, Dflt) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                TableName, id, Name, Description, types[(int)Type].ToString(), SubType == BoFldSubTypes.st_None ? "" : ((char)SubType).ToString(), EditSize, DefaultValue);
            for (int i = 0; i < ValidValues.Values.Count; i++)
                CompanyDb.Execute("INSERT INTO UFD1 (TableID, FieldID, IndexID, FldValue, Descr) VALUES (@p0, @p1, @p2, @p3, @p4)",
                    TableName, id, i, ValidValues.Values[i][0], ValidValues.Values[i][1]);
            CompanyDb.SchemaChanged();
            fieldID = id;
            return TableName + "\t" + id;
        });

        public int Remove() => Company.Run(() =>
        {
            if (fieldID < 0) throw new DiException(-1, "Campo não carregado");
            CompanyDb.Execute($"ALTER TABLE {CompanyDb.Quote(TableName)} DROP COLUMN {CompanyDb.Quote("U_" + Name)}");
            CompanyDb.Execute("DELETE FROM UFD1 WHERE TableID = @p0 AND FieldID = @p1", TableName, fieldID);
            CompanyDb.Execute("DELETE FROM CUFD WHERE TableID = @p0 AND FieldID = @p1", TableName, fieldID);
            CompanyDb.SchemaChanged();
            return null;
        });
    }

    public class UserObjectMD_FindColumns
    {
        public string ColumnAlias { get; set; }
        public string ColumnDescription { get; set; }
        /// <summary>
        /// This Add keeps nothing, and ChildTables.Add below does the same, so UserObjectsMD.Add
        /// stores no find columns and no child tables. The DI API adds each one to the object's
        /// definition.
        /// </summary>
        public void Add() { }
    }

    public class UserObjectMD_ChildTables
    {
        public string TableName { get; set; }
        public void Add() { }
    }

    public class UserObjectsMD
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string TableName { get; set; }
        public BoUDOObjType ObjectType { get; set; }
        public BoYesNoEnum CanFind { get; set; }
        public BoYesNoEnum CanDelete { get; set; }
        public BoYesNoEnum CanCancel { get; set; }
        public BoYesNoEnum CanLog { get; set; }
        public UserObjectMD_FindColumns FindColumns { get; } = new UserObjectMD_FindColumns();
        public UserObjectMD_ChildTables ChildTables { get; } = new UserObjectMD_ChildTables();

        public int Add() => Company.Run(() =>
        {
            if (CompanyDb.Scalar("SELECT 1 FROM OUDO WHERE Code = @p0", Code) != null)
                throw new DiException(-2035, "Objeto já existe: " + Code);
            if (CompanyDb.Scalar("SELECT 1 FROM OUTB WHERE TableName = @p0", TableName) == null)
                throw new DiException(-1, "Tabela não existe: " + TableName);
            CompanyDb.Execute("INSERT INTO OUDO (Code, Name, TableName, TYPE, CanFind, CanDelete, CanCancel, CanLog) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                Code, Name, TableName, (int)ObjectType, Contacts.YesNo(CanFind), Contacts.YesNo(CanDelete), Contacts.YesNo(CanCancel), Contacts.YesNo(CanLog));
            return Code;
        });
    }

    public class QueryCategories
    {
        public string Name { get; set; }

        public int Add() => Company.Run(() =>
        {
            int id = CompanyDb.NextKey("OQCN", "CategoryId");
            CompanyDb.Execute("INSERT INTO OQCN (CategoryId, CatName) VALUES (@p0, @p1)", id, Name);
            return id;
        });
    }

    public class UserQueries
    {
        int key = -1;

        public string Query { get; set; }
        public int QueryCategory { get; set; }
        public string QueryDescription { get; set; }

        public bool GetByKey(int internalKey, int queryCategory)
        {
            var dt = CompanyDb.Query("SELECT QName, QString FROM OUQR WHERE IntrnalKey = @p0 AND QCategory = @p1", internalKey, queryCategory);
            if (dt.Rows.Count == 0) return false;
            key = internalKey; QueryCategory = queryCategory;
            QueryDescription = (string)dt.Rows[0][0]; Query = (string)dt.Rows[0][1];
            return true;
        }

        public int Add() => Company.Run(() =>
        {
            if (CompanyDb.Scalar("SELECT 1 FROM OQCN WHERE CategoryId = @p0", QueryCategory) == null)
                throw new DiException(-1, "Categoria inválida: " + QueryCategory);
            key = CompanyDb.NextKey("OUQR", "IntrnalKey");
            CompanyDb.Execute("INSERT INTO OUQR (IntrnalKey, QCategory, QName, QString) VALUES (@p0, @p1, @p2, @p3)", key, QueryCategory, QueryDescription, Query);
            return key + "\t" + QueryCategory;
        });

        public int Update() => Company.Run(() =>
        {
            if (CompanyDb.Execute("UPDATE OUQR SET QCategory = @p1, QName = @p2, QString = @p3 WHERE IntrnalKey = @p0", key, QueryCategory, QueryDescription, Query) == 0)
                throw new DiException(-1, "Consulta não carregada");
            return null;
        });
    }

    public class FormattedSearches
    {
        int index = -1;

        public string FormID { get; set; }
        public string ItemID { get; set; }
        public string ColumnID { get; set; } = "-1";
        public BoFormattedSearchActionEnum Action { get; set; }
        public int QueryID { get; set; }
        public BoYesNoEnum Refresh { get; set; }
        public string FieldID { get; set; } = "";
        public BoYesNoEnum ForceRefresh { get; set; }
        public BoYesNoEnum ByField { get; set; }

        public bool GetByKey(int indexID)
        {
            var dt = CompanyDb.Query("SELECT * FROM CSHS WHERE IndexID = @p0", indexID);
            if (dt.Rows.Count == 0) return false;
            var r = dt.Rows[0];
            index = indexID;
            FormID = (string)r["FormID"]; ItemID = (string)r["ItemID"]; ColumnID = (string)r["ColID"];
            Action = (BoFormattedSearchActionEnum)Math.Max(0, "NVQ".IndexOf(((r["Action"] as string) + "N")[0]));
            QueryID = (int)r["QueryId"]; FieldID = r["FieldID"] as string ?? "";
            Refresh = Contacts.YesNo(r["Refresh"] as string); ForceRefresh = Contacts.YesNo(r["FrceRfrsh"] as string); ByField = Contacts.YesNo(r["ByField"] as string);
            return true;
        }

        object[] Values() => new object[] { index, FormID, ItemID, ColumnID, "NVQ"[(int)Action].ToString(), QueryID,
            Contacts.YesNo(Refresh), FieldID, Contacts.YesNo(ForceRefresh), Contacts.YesNo(ByField) };

        public int Add() => Company.Run(() =>
        {
            if (CompanyDb.Scalar("SELECT 1 FROM CSHS WHERE FormID = @p0 AND ItemID = @p1 AND ColID = @p2", FormID, ItemID, ColumnID) != null)
                throw new DiException(-2035, "Pesquisa formatada já existe");
            if (CompanyDb.Scalar("SELECT 1 FROM OUQR WHERE IntrnalKey = @p0", QueryID) == null)
                throw new DiException(-1, "Consulta inválida: " + QueryID);
            index = CompanyDb.NextKey("CSHS", "IndexID");
            CompanyDb.Execute("INSERT INTO CSHS (IndexID, FormID, ItemID, ColID, Action, QueryId, Refresh, FieldID, FrceRfrsh, ByField) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)", Values());
            return index;
        });

        public int Update() => Company.Run(() =>
        {
            if (CompanyDb.Execute("UPDATE CSHS SET FormID = @p1, ItemID = @p2, ColID = @p3, Action = @p4, QueryId = @p5, Refresh = @p6, FieldID = @p7, FrceRfrsh = @p8, ByField = @p9 WHERE IndexID = @p0", Values()) == 0)
                throw new DiException(-1, "Pesquisa formatada não carregada");
            return null;
        });
    }
}
