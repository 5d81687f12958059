// Stand-in for the DI API's Recordset and Fields: runs the add-on's SQL (adapted from T-SQL) on
// the SQLite company database; values are typed by the columns' declared types.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace SAPbobsCOM
{
    public class Recordset
    {
        DataTable table = new DataTable();
        int position;

        public void DoQuery(string queryStr)
        {
            string sql = CompanyDb.Translate(queryStr);
            if (Regex.IsMatch(sql, @"^\s*(SELECT|WITH|PRAGMA)\b", RegexOptions.IgnoreCase))
                table = CompanyDb.Query(sql);
            else
            {
                CompanyDb.Execute(sql);
                table = new DataTable();
            }
            position = 0;
        }

        public int RecordCount => table.Rows.Count;
        public bool EoF => position >= table.Rows.Count;
        public void MoveNext() { if (position < table.Rows.Count) position++; }

        // Past the last row (or on an empty result) a field reads as its type's default.
        public Fields Fields => new Fields(table.Columns.Cast<DataColumn>().Select(c => new Field(c.Caption,
            () => CompanyDb.Typed(position < table.Rows.Count ? table.Rows[position][c] : null, c.DataType), null)));
    }

    public class Field
    {
        readonly Func<object> get;
        readonly Action<object> set;

        internal Field(string name, Func<object> get, Action<object> set) { Name = name; this.get = get; this.set = set; }

        public string Name { get; }
        public object Value
        {
            get => get();
            set { if (set == null) throw new InvalidOperationException("Field " + Name + " is read-only"); set(value); }
        }
    }

    public class Fields
    {
        readonly List<Field> fields;

        internal Fields(IEnumerable<Field> fields) { this.fields = fields.ToList(); }

        public int Count => fields.Count;

        public Field Item(object index)
        {
            if (index is int i) return i >= 0 && i < fields.Count ? fields[i] : throw new IndexOutOfRangeException("Field index " + i);
            string name = index.ToString();
            return fields.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase))
                ?? throw new KeyNotFoundException("Field not found: " + name);
        }
    }

    public class UserFields
    {
        readonly Rec rec;
        internal UserFields(Rec rec) { this.rec = rec; }
        public Fields Fields => rec.Fields(c => c.StartsWith("U_", StringComparison.OrdinalIgnoreCase));
    }

    // One row of a table, read by key and written back with parameters; the DI objects' properties
    // and user fields read and write its columns by name (public only as the lines' item type).
    public sealed class Rec
    {
        internal readonly string Table, Key;
        readonly Dictionary<string, Type> types;
        readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        internal bool Loaded;

        internal Rec(string table, string key = null)
        {
            Table = table; Key = key;
            types = CompanyDb.ColumnTypes(table);
        }

        internal bool Load(object key)
        {
            var dt = CompanyDb.Query($"SELECT * FROM {CompanyDb.Quote(Table)} WHERE {CompanyDb.Quote(Key)} = @p0", key);
            values.Clear();
            Loaded = dt.Rows.Count > 0;
            if (Loaded) foreach (DataColumn c in dt.Columns) values[c.ColumnName] = dt.Rows[0][c];
            return Loaded;
        }

        internal object this[string column]
        {
            get => CompanyDb.Typed(values.TryGetValue(column, out object v) ? v : null, TypeOf(column));
            set { TypeOf(column); values[column] = value; }
        }

        internal string S(string c) => (string)this[c];
        internal int I(string c) => (int)this[c];
        internal double D(string c) => (double)this[c];
        internal bool IsSet(string c) => values.TryGetValue(c, out object v) && v != null && !(v is DBNull) && v.ToString() != "";

        Type TypeOf(string column) => types.TryGetValue(column, out Type t) ? t : throw new DiException(-1, $"Campo {column} não existe em {Table}");

        internal Fields Fields(Func<string, bool> which) =>
            new Fields(types.Keys.Where(which).Select(c => new Field(c, () => this[c], v => this[c] = v)));

        internal void Insert()
        {
            var cols = values.Keys.ToList();
            CompanyDb.Execute($"INSERT INTO {CompanyDb.Quote(Table)} ({string.Join(", ", cols.Select(CompanyDb.Quote))}) VALUES ({string.Join(", ", cols.Select((c, i) => "@p" + i))})",
                cols.Select(c => CompanyDb.ToDb(values[c], types[c])).ToArray());
            Loaded = true;
        }

        internal void Update()
        {
            if (!Loaded) throw new DiException(-1, "Nenhum registro carregado em " + Table);
            var cols = values.Keys.Where(c => !c.Equals(Key, StringComparison.OrdinalIgnoreCase)).ToList();
            var args = cols.Select(c => CompanyDb.ToDb(values[c], types[c])).ToList();
            args.Add(values[Key]);
            CompanyDb.Execute($"UPDATE {CompanyDb.Quote(Table)} SET {string.Join(", ", cols.Select((c, i) => CompanyDb.Quote(c) + " = @p" + i))} WHERE {CompanyDb.Quote(Key)} = @p{cols.Count}", args.ToArray());
        }
    }
}
