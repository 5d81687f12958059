// Stand-in plumbing, not part of the DI API: the one SQLite connection of the company database,
// shared by the DI API stand-in (Recordset, business objects, metadata) and the client stand-in
// (DBDataSource, choose-from-lists, system forms).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SAPbobsCOM
{
    public static class CompanyDb
    {
        /// <summary>The open connection, set by Company when it connects.</summary>
        public static SqliteConnection Connection { get; internal set; }

        /// <summary>The transaction begun by Company.StartTransaction, or null.</summary>
        public static SqliteTransaction Transaction { get; internal set; }

        static HashSet<string> textColumns;
        const RegexOptions I = RegexOptions.IgnoreCase;

        /// <summary>Adapts the add-on's T-SQL to SQLite (SET DATEFORMAT DMY with its dd/MM/yyyy
        /// literals, [dbo]., TOP n, ISNULL, string + concatenation, ...).</summary>
        public static string Translate(string tsql)
        {
            // Odd parts are string literals, even parts SQL text.
            var parts = Regex.Split(tsql, "('(?:[^']|'')*')");
            bool dmy = Regex.IsMatch(parts[0], @"\bSET\s+DATEFORMAT\s+DMY\b", I);
            string limit = null;
            for (int i = 0; i < parts.Length; i += 2)
            {
                string s = parts[i];
                if (i == 0)
                {
                    s = Regex.Replace(s, @"^\s*SET\s+DATEFORMAT\s+DMY\s*;?", "", I);
                    // Only a TOP n that directly follows the opening SELECT becomes a trailing
                    // LIMIT n. SQL Server also accepts TOP inside subqueries and TOP with a
                    // bracketed count; both of those pass through unchanged here.
                    var top = Regex.Match(s, @"^\s*SELECT\s+TOP\s+(\d+)\s+", I);
                    if (top.Success) { limit = top.Groups[1].Value; s = "SELECT " + s.Substring(top.Length); }
                }
                s = Regex.Replace(s, @"\[dbo\]\.", "", I);
                s = Regex.Replace(s, @"\[([^\]]+)\]", "\"$1\"");
                s = Regex.Replace(s, @"\bISNULL\s*\(", "IFNULL(", I);
                s = Regex.Replace(s, @"\bAS\s+n?varchar\s*(\(\s*\d+\s*\))?", "AS TEXT", I);
                parts[i] = s;
            }
            for (int i = 0; i < parts.Length; i += 2)
            {
                int k = i;
                // SQL Server chooses between addition and concatenation from the operand types.
                // This stub guesses from the text on each side of the +: a string literal, an AS
                // TEXT cast, or a name found in the text-column set.
                parts[k] = Regex.Replace(parts[k], @"\+", m => IsConcat(parts, k, m.Index) ? "||" : "+");
            }
            if (dmy)
                for (int i = 1; i < parts.Length; i += 2)
                    parts[i] = Regex.Replace(parts[i], @"^'(\d{1,2})/(\d{1,2})/(\d{4})'$",
                        m => $"'{m.Groups[3].Value}-{m.Groups[2].Value.PadLeft(2, '0')}-{m.Groups[1].Value.PadLeft(2, '0')}'");
            string sql = string.Concat(parts);
            return limit == null ? sql : sql.TrimEnd().TrimEnd(';') + " LIMIT " + limit;
        }

        // A "+" is string concatenation when an operand is a string literal, a cast to text or a
        // column declared TEXT in the company database; between numbers it stays an addition.
        static bool IsConcat(string[] parts, int k, int at)
        {
            string left = parts[k].Substring(0, at).TrimEnd(), right = parts[k].Substring(at + 1).TrimStart();
            if ((left == "" && k > 0) || (right == "" && k < parts.Length - 1)) return true;
            if (Regex.IsMatch(left, @"AS\s+TEXT\s*\)$", I)) return true;
            if (textColumns == null) textColumns = TextColumns();
            var l = Regex.Match(left, @"([A-Za-z_]\w*)$");
            var r = Regex.Match(right, @"^(?:\w+\.)?([A-Za-z_]\w*)(?!\s*\()");
            return (l.Success && textColumns.Contains(l.Groups[1].Value)) || (r.Success && textColumns.Contains(r.Groups[1].Value));
        }

        static HashSet<string> TextColumns()
        {
            var text = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var other = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (DataRow t in Query("SELECT name FROM sqlite_master WHERE type = 'table'").Rows)
                foreach (DataRow c in Columns((string)t[0]).Rows)
                    (TypeOf((string)c["Type"]) == typeof(string) ? text : other).Add((string)c["Name"]);
            // A column name declared as text in one table and as another type in a different table
            // is dropped from the set. A + beside such a name therefore stays an addition,
            // whatever the real operand is.
            text.ExceptWith(other);
            return text;
        }

        internal static void SchemaChanged() => textColumns = null;

        /// <summary>Runs SQLite SQL (not translated) with the arguments bound as @p0, @p1, ...;
        /// returns the rows.</summary>
        public static DataTable Query(string sql, params object[] args)
        {
            using (var cmd = Command(sql, args))
            using (var rd = cmd.ExecuteReader())
            {
                int n = rd.FieldCount;
                var types = new Type[n];
                for (int i = 0; i < n; i++) types[i] = rd.GetDataTypeName(i) == "" ? null : TypeOf(rd.GetDataTypeName(i));
                var rows = new List<object[]>();
                while (rd.Read())
                {
                    var row = new object[n];
                    for (int i = 0; i < n; i++) row[i] = Read(rd, i, types[i]);
                    rows.Add(row);
                }
                var dt = new DataTable();
                for (int i = 0; i < n; i++)
                {
                    var type = types[i] ?? rows.Select(r => r[i]).FirstOrDefault(v => !(v is DBNull))?.GetType() ?? typeof(string);
                    string name = rd.GetName(i);
                    dt.Columns.Add(dt.Columns.Contains(name) ? name + "_" + i : name, type).Caption = name;
                }
                foreach (var row in rows)
                    dt.Rows.Add(row.Select((v, i) => v is DBNull ? v : Typed(v, dt.Columns[i].DataType)).ToArray());
                return dt;
            }
        }

        /// <summary>Runs SQLite SQL (not translated) with the arguments bound as @p0, @p1, ...;
        /// returns the number of rows changed.</summary>
        public static int Execute(string sql, params object[] args)
        {
            using (var cmd = Command(sql, args)) return cmd.ExecuteNonQuery();
        }

        /// <summary>The declared column names and types of a table ("@NAME" for user tables),
        /// empty when the table does not exist.</summary>
        public static DataTable Columns(string table)
        {
            var dt = new DataTable();
            dt.Columns.Add("Name"); dt.Columns.Add("Type");
            foreach (DataRow r in Query("PRAGMA table_info(" + Quote(table) + ")").Rows) dt.Rows.Add(r["name"], r["type"]);
            return dt;
        }

        internal static Dictionary<string, Type> ColumnTypes(string table)
        {
            var d = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
            foreach (DataRow r in Columns(table).Rows) d[(string)r["Name"]] = TypeOf((string)r["Type"]);
            return d;
        }

        internal static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        internal static object Scalar(string sql, params object[] args)
        {
            using (var cmd = Command(sql, args)) return cmd.ExecuteScalar();
        }

        internal static int NextKey(string table, string column) =>
            Convert.ToInt32(Scalar($"SELECT IFNULL(MAX({Quote(column)}), 0) + 1 FROM {Quote(table)}"));

        static SqliteCommand Command(string sql, object[] args)
        {
            if (Connection == null) throw new InvalidOperationException("Company database not connected");
            var cmd = Connection.CreateCommand();
            cmd.Transaction = Transaction;
            cmd.CommandText = sql;
            for (int i = 0; i < args.Length; i++)
            {
                object v = args[i];
                if (v is DateTime d) v = d.TimeOfDay == TimeSpan.Zero ? d.ToString("yyyy-MM-dd") : d.ToString("yyyy-MM-dd HH:mm:ss");
                else if (v is Enum) v = Convert.ToInt32(v);
                cmd.Parameters.AddWithValue("@p" + i, v ?? DBNull.Value);
            }
            return cmd;
        }

        // Declared column type → the .NET type Field.Value gives (int, double, DateTime, string).
        internal static Type TypeOf(string declared)
        {
            string t = (declared ?? "").ToUpperInvariant();
            if (t.Contains("INT")) return typeof(int);
            if (t.Contains("REAL") || t.Contains("FLOA") || t.Contains("DOUB") || t.Contains("NUM")) return typeof(double);
            if (t.Contains("DATE")) return typeof(DateTime);
            return typeof(string);
        }

        static object Read(SqliteDataReader rd, int i, Type type)
        {
            if (rd.IsDBNull(i)) return DBNull.Value;
            try
            {
                if (type == typeof(int)) return (int)rd.GetInt64(i);
                if (type == typeof(double)) return rd.GetDouble(i);
                if (type == typeof(DateTime)) return Typed(rd.GetString(i), type);
                if (type == typeof(string)) return rd.GetString(i);
                object v = rd.GetValue(i);
                if (v is long l) return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : (double)l;
                if (v is float || v is decimal) return Convert.ToDouble(v);
                return v is byte[] b ? System.Text.Encoding.UTF8.GetString(b) : v;
            }
            catch (InvalidCastException)
            {
                return type == typeof(string) ? Convert.ToString(rd.GetValue(i)) : (object)DBNull.Value;
            }
        }

        internal static object Default(Type t) =>
            t == typeof(int) ? 0 : t == typeof(double) ? 0.0 : t == typeof(DateTime) ? new DateTime(1899, 12, 30) : (object)"";

        static readonly string[] isoDates = { "yyyy-MM-dd", "yyyyMMdd", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss" };

        // Converts a value to the type of its column (the DI API's typed Field.Value); null and
        // unreadable values give the type's default.
        internal static object Typed(object v, Type t)
        {
            if (v == null || v is DBNull) return Default(t);
            if (t.IsInstanceOfType(v)) return v;
            if (t == typeof(string)) return Convert.ToString(v, CultureInfo.CurrentCulture);
            if (v is IConvertible && !(v is string) && !(v is DateTime)) return t == typeof(DateTime) ? Default(t) : Convert.ChangeType(v, t);
            string s = Convert.ToString(v).Trim();
            var cur = CultureInfo.CurrentCulture;
            if (t == typeof(int))
            {
                if (int.TryParse(s.Replace(":", ""), NumberStyles.Integer, cur, out int n)) return n;
                return double.TryParse(s, NumberStyles.Float, cur, out double x) ? (int)x : 0;
            }
            if (t == typeof(double))
                return double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, cur, out double d) ? d
                    : double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0;
            if (DateTime.TryParseExact(s, isoDates, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dt)) return dt;
            return DateTime.TryParse(s, cur, DateTimeStyles.None, out dt) ? dt : Default(t);
        }

        // Converts a value set through the DI API to what the column of that type stores.
        internal static object ToDb(object v, Type t)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            if (t == typeof(string)) return v is DateTime d0 ? d0.ToString("yyyy-MM-dd") : Convert.ToString(v, CultureInfo.CurrentCulture);
            if (v is string s && s.Trim() == "") return DBNull.Value;
            object x = Typed(v, t);
            return x is DateTime d ? (object)d.ToString("yyyy-MM-dd") : x;
        }
    }
}
