// Stand-in for the UI API's DataTable: typed columns and rows in memory, filled by code or by
// running the add-on's SQL on the company database.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SAPbobsCOM;

namespace SAPbouiCOM
{
    /// <summary>
    /// The UI API's DataTable also has ExecuteQuery, GetAsXML and LoadFromXML; the stub has none of
    /// them, and query results reach it only through the internal Fill, which gives every column a
    /// maximum length of 254.
    /// </summary>
    public class DataTable
    {
        internal readonly List<object[]> rows = new List<object[]>();
        public string UniqueID { get; internal set; }
        public DataColumns Columns { get; }
        public DataRows Rows { get; }

        internal DataTable(string uid) { UniqueID = uid; Columns = new DataColumns(this); Rows = new DataRows(this); }

        public object GetValue(object column, int rowIndex) => rows[rowIndex][Columns.Item(column).Index];
        public void SetValue(object column, int rowIndex, object value)
        {
            var c = Columns.Item(column);
            rows[rowIndex][c.Index] = Conv.To(c.Type, value);
        }

        public void Clear() { rows.Clear(); Columns.list.Clear(); }


        internal void Fill(System.Data.DataTable src)
        {
            Clear();
            foreach (System.Data.DataColumn dc in src.Columns)
            {
                var t = dc.DataType;
                Columns.Add(dc.ColumnName, t == typeof(long) || t == typeof(int) || t == typeof(short) ? BoFieldsType.ft_Integer
                    : t == typeof(double) || t == typeof(decimal) || t == typeof(float) ? BoFieldsType.ft_Float
                    : t == typeof(DateTime) ? BoFieldsType.ft_Date : BoFieldsType.ft_AlphaNumeric, 254);
            }
            foreach (System.Data.DataRow r in src.Rows)
            {
                Rows.Add();
                for (int i = 0; i < src.Columns.Count; i++) SetValue(i, rows.Count - 1, r[i] is DBNull ? null : r[i]);
            }
        }
    }

    public class DataColumns
    {
        readonly DataTable table;
        internal readonly List<DataColumn> list = new List<DataColumn>();
        internal DataColumns(DataTable t) { table = t; }
        public int Count => list.Count;

        public DataColumn Add(string UID, BoFieldsType ColFieldType, int MaxLength = 0)
        {
            var c = list.FirstOrDefault(x => x.Name == UID);
            if (c != null) return c;
            c = new DataColumn(table, UID, ColFieldType, MaxLength, list.Count);
            list.Add(c);
            for (int i = 0; i < table.rows.Count; i++)
            {
                var r = table.rows[i];
                Array.Resize(ref r, list.Count);
                r[c.Index] = Conv.To(c.Type, null);
                table.rows[i] = r;
            }
            return c;
        }

        public DataColumn Item(object Index)
        {
            var c = Index is int i ? (i >= 0 && i < list.Count ? list[i] : null)
                : list.FirstOrDefault(x => x.Name == Index.ToString()) ?? list.FirstOrDefault(x => string.Equals(x.Name, Index.ToString(), StringComparison.OrdinalIgnoreCase));
            return c ?? throw new ArgumentException("Column not found: " + Index);
        }
    }

    public class DataColumn
    {
        readonly DataTable table;
        public string Name { get; }
        public BoFieldsType Type { get; }
        public int MaxLength { get; }
        internal int Index { get; }
        public DataCells Cells { get; }
        internal DataColumn(DataTable t, string name, BoFieldsType type, int max, int index)
        {
            table = t; Name = name; Type = type; MaxLength = max; Index = index; Cells = new DataCells(t, this);
        }
    }

    public class DataCells
    {
        readonly DataTable table; readonly DataColumn column;
        internal DataCells(DataTable t, DataColumn c) { table = t; column = c; }
        public DataCell Item(object Index) => new DataCell(table, column, Convert.ToInt32(Index));
    }

    public class DataCell
    {
        readonly DataTable table; readonly DataColumn column; readonly int row;
        internal DataCell(DataTable t, DataColumn c, int r) { table = t; column = c; row = r; }
        public object Value { get => table.GetValue(column.Index, row); set => table.SetValue(column.Index, row, value); }
    }

    public class DataRows
    {
        readonly DataTable table;
        internal DataRows(DataTable t) { table = t; }
        public int Count => table.rows.Count;
        public void Add(int Count = 1)
        {
            for (int n = 0; n < Count; n++) table.rows.Add(table.Columns.list.Select(c => Conv.To(c.Type, null)).ToArray());
        }
        public void Remove(int RowIndex) => table.rows.RemoveAt(RowIndex);
        public void Clear() => table.rows.Clear();
    }

    // Value conversions between the client's typed values and the strings that fields show.
    internal static class Conv
    {
        internal static readonly DateTime NoDate = new DateTime(1899, 12, 30);
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        internal static object To(BoFieldsType t, object v)
        {
            switch (t)
            {
                case BoFieldsType.ft_Integer: case BoFieldsType.ft_ShortNumber:
                    return v is int i ? i : (int)Math.Round(Num(v));
                case BoFieldsType.ft_Date:
                    return v is DateTime d ? d : Date(v?.ToString()) ?? NoDate;
                case BoFieldsType.ft_AlphaNumeric: case BoFieldsType.ft_Text: case BoFieldsType.ft_NotDefined:
                    return v is DateTime dt ? dt.ToString("yyyyMMdd") : v is double db ? db.ToString(Inv) : v?.ToString() ?? "";
                default:
                    return Num(v);
            }
        }

        internal static double Num(object v)
        {
            if (v == null || v is DBNull) return 0;
            if (!(v is string s)) return Convert.ToDouble(v, Inv);
            s = s.Trim();
            if (s == "") return 0;
            if (s.Contains(",") && !s.Contains(".")) s = s.Replace(",", ".");
            return double.TryParse(s, NumberStyles.Float, Inv, out var d) ? d : double.Parse(s, CultureInfo.CurrentCulture);
        }

        internal static DateTime? Date(string s)
        {
            s = s?.Trim();
            if (string.IsNullOrEmpty(s)) return null;
            if (DateTime.TryParseExact(s, "yyyyMMdd", Inv, DateTimeStyles.None, out var d)) return d;
            if (DateTime.TryParseExact(s.Length >= 10 ? s.Substring(0, 10) : s, "yyyy-MM-dd", Inv, DateTimeStyles.None, out d)) return d;
            return DateTime.Parse(s, CultureInfo.CurrentCulture);
        }

        // The string a field shows for a typed value: dates as yyyyMMdd, numbers invariant.
        internal static string Show(object v)
        {
            if (v is DateTime d) return d == NoDate ? "" : d.ToString("yyyyMMdd");
            if (v is double x) return x.ToString(Inv);
            return v?.ToString() ?? "";
        }
    }
}
