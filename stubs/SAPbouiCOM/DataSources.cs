// Stand-in for the UI API's form data sources: user data sources, DB data sources over the
// company database's tables, and data tables.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SAPbobsCOM;

namespace SAPbouiCOM
{
    public class DataSources
    {
        public UserDataSources UserDataSources { get; } = new UserDataSources();
        public DBDataSources DBDataSources { get; } = new DBDataSources();
        public DataTables DataTables { get; } = new DataTables();
    }

    public class UserDataSources
    {
        internal readonly List<UserDataSource> list = new List<UserDataSource>();
        public int Count => list.Count;
        public UserDataSource Add(string UID, BoDataType DataType, int Length = 0)
        {
            if (list.Any(u => u.UID == UID)) throw new Exception("Data source already exists: " + UID);
            var u = new UserDataSource { UID = UID, DataType = DataType, Length = Length };
            list.Add(u);
            return u;
        }
        public UserDataSource Item(object Index) => Index is int i ? list[i]
            : list.FirstOrDefault(u => string.Equals(u.UID, Index.ToString(), StringComparison.OrdinalIgnoreCase))
              ?? throw new Exception("User data source not found: " + Index);
    }

    public class UserDataSource
    {
        string value = "";
        public string UID { get; internal set; }
        public BoDataType DataType { get; internal set; }
        public int Length { get; internal set; }
        public string Value
        {
            get => value;
            set => this.value = DataType == BoDataType.dt_DATE ? (Conv.Date(value)?.ToString("yyyyMMdd") ?? "") : value ?? "";
        }
    }

    public class DBDataSources
    {
        internal readonly List<DBDataSource> list = new List<DBDataSource>();
        public int Count => list.Count;
        public DBDataSource Add(string TableName)
        {
            var d = new DBDataSource(TableName);
            list.Add(d);
            return d;
        }
        public DBDataSource Item(object Index) => Index is int i ? list[i]
            : list.FirstOrDefault(d => string.Equals(d.TableName, Index.ToString(), StringComparison.OrdinalIgnoreCase))
              ?? throw new Exception("DB data source not found: " + Index);
    }

    /// <summary>
    /// Unlike the UI API's DBDataSource, which also offers InsertRecord and RemoveRecord, the stub
    /// has neither; its rows change only through Query, Load, Clear and the blank row the form adds
    /// in add or find mode.
    /// </summary>
    public class DBDataSource
    {
        internal readonly List<string> columns = new List<string>();
        internal readonly Dictionary<string, string> types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
        public string TableName { get; }
        public int Offset { get; set; }
        public int Size => rows.Count;

        internal DBDataSource(string table)
        {
            TableName = table;
            var cols = CompanyDb.Columns(table);
            bool named = cols.Columns.Contains("name") && cols.Columns.Contains("type");
            foreach (System.Data.DataRow r in cols.Rows)
            {
                string n = (named ? r["name"] : r[0]).ToString();
                columns.Add(n);
                types[n] = (named ? r["type"] : cols.Columns.Count > 1 ? r[1] : "").ToString().ToUpperInvariant();
            }
        }

        Dictionary<string, string> Row(int row) =>
            row >= 0 && row < rows.Count ? rows[row] : throw new Exception($"Row {row} out of range in {TableName}");

        string Field(object f) => f is int i ? columns[i] : f.ToString();

        public string GetValue(object Index, int RecordNumber) => Row(RecordNumber).TryGetValue(Field(Index), out var v) ? v : "";

        public void SetValue(object Index, int RecordNumber, string Value)
        {
            string f = Field(Index);
            types.TryGetValue(f, out var t);
            Row(RecordNumber)[f] = t != null && t.Contains("DATE") ? (Conv.Date(Value)?.ToString("yyyyMMdd") ?? "") : Value ?? "";
        }

        public void Clear() { rows.Clear(); Offset = 0; }

        public void Query(Conditions Conditions = null)
        {
            var args = new List<object>();
            string where = Conditions != null && Conditions.Count > 0 ? " WHERE " + Conditions.Where(args) : "";
            Load(CompanyDb.Query($"SELECT * FROM \"{TableName}\"{where}", args.ToArray()));
        }

        internal Dictionary<string, string> NewRow()
        {
            var r = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var c in columns) r[c] = "";
            return r;
        }

        internal void Load(System.Data.DataTable data)
        {
            Clear();
            foreach (System.Data.DataRow dr in data.Rows)
            {
                var r = NewRow();
                foreach (System.Data.DataColumn c in data.Columns)
                {
                    object v = dr[c];
                    types.TryGetValue(c.ColumnName, out var t);
                    r[c.ColumnName] = v is DBNull ? "" : t != null && t.Contains("DATE") ? Conv.Show(v is DateTime ? v : Conv.Date(v.ToString())) : Conv.Show(v);
                }
                rows.Add(r);
            }
        }

        // The current record as column values for SQL: typed, empty as NULL, dates as ISO text.
        internal object DbValue(string column, int row)
        {
            string v = GetValue(column, row);
            types.TryGetValue(column, out var t);
            t = t ?? "";
            if (v == "") return null;
            if (t.Contains("DATE")) return Conv.Date(v)?.ToString("yyyy-MM-dd");
            if (t.Contains("INT")) return (long)Math.Round(Conv.Num(v));
            if (t.Contains("REAL") || t.Contains("NUM") || t.Contains("DEC") || t.Contains("FLOA") || t.Contains("DOUB")) return Conv.Num(v);
            return v;
        }

        internal bool IsNumeric(string column) => types.TryGetValue(column, out var t) && (t.Contains("INT") || t.Contains("NUM"));
    }

    public class DataTables
    {
        internal readonly List<DataTable> list = new List<DataTable>();
        public int Count => list.Count;
        public DataTable Add(string UID)
        {
            if (list.Any(d => d.UniqueID == UID)) throw new Exception("Data table already exists: " + UID);
            var d = new DataTable(UID);
            list.Add(d);
            return d;
        }
        public DataTable Item(object Index) => Index is int i ? list[i]
            : list.FirstOrDefault(d => d.UniqueID == Index.ToString()) ?? throw new Exception("Data table not found: " + Index);
        internal DataTable Find(string uid) => list.FirstOrDefault(d => d.UniqueID == uid);
    }
}
