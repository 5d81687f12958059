// Stand-in for the UI API's choose-from-lists and their conditions, applied as SQL with
// parameters on the company database.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SAPbouiCOM
{
    public class ChooseFromListCreationParams
    {
        public string UniqueID { get; set; }
        public string ObjectType { get; set; }
        public bool MultiSelection { get; set; }
    }

    public class ChooseFromListCollection
    {
        internal readonly List<ChooseFromList> list = new List<ChooseFromList>();
        public int Count => list.Count;
        public ChooseFromList Add(ChooseFromListCreationParams p)
        {
            if (list.Any(c => c.UniqueID == p.UniqueID)) throw new System.Exception("Choose from list already exists: " + p.UniqueID);
            var cfl = new ChooseFromList { UniqueID = p.UniqueID, ObjectType = p.ObjectType, MultiSelection = p.MultiSelection };
            list.Add(cfl);
            return cfl;
        }
        public ChooseFromList Item(object Index) => Index is int i ? list[i]
            : list.FirstOrDefault(c => c.UniqueID == Index.ToString()) ?? throw new System.Exception("Choose from list not found: " + Index);
    }

    public class ChooseFromList
    {
        Conditions conditions = new Conditions();
        public string UniqueID { get; internal set; }
        public string ObjectType { get; internal set; }
        public bool MultiSelection { get; internal set; }
        public Conditions GetConditions() => conditions.Copy();
        public void SetConditions(Conditions Conditions) => conditions = Conditions?.Copy() ?? new Conditions();

        // The object's table and key column, e.g. 64 → OWHS.WhsCode; a UDO code → its "@" table.
        internal (string table, string key) Target()
        {
            switch (ObjectType)
            {
                case "1": return ("OACT", "AcctCode");
                case "2": return ("OCRD", "CardCode");
                case "4": return ("OITM", "ItemCode");
                case "12": return ("OUSR", "USER_CODE");
                case "64": return ("OWHS", "WhsCode");
                case "66": return ("OITT", "Code");
                case "171": return ("OHEM", "empID");
                case "176": return ("OINS", "insID");
                case "191": return ("OSCL", "callID");
                default: return ("@" + ObjectType, "Code");
            }
        }

        // The rows of the list's object whose key (or the field's alias) equals key.
        internal DataTable Select(string key, string alias)
        {
            // Rows are picked by matching the typed key (or the alias field) on the object's
            // table, with no list window shown. In the UI API a choose-from-list opens a window
            // where the user selects the rows, and the selection comes back in the event.
            var (table, keyCol) = Target();
            var args = new List<object>();
            var sql = new StringBuilder($"SELECT * FROM \"{table}\" WHERE (\"{keyCol}\" = @p0");
            args.Add(key);
            var cols = SAPbobsCOM.CompanyDb.Columns(table);
            if (!string.IsNullOrEmpty(alias) && alias != keyCol && Form.ColumnNames(cols).Any(c => string.Equals(c, alias, System.StringComparison.OrdinalIgnoreCase)))
                sql.Append($" OR \"{alias}\" = @p0");
            sql.Append(")");
            if (conditions.Count > 0) sql.Append(" AND (").Append(conditions.Where(args)).Append(")");
            var data = SAPbobsCOM.CompanyDb.Query(sql.ToString(), args.ToArray());
            if (data.Rows.Count == 0) return null;
            var dt = new DataTable(UniqueID);
            dt.Fill(data);
            return dt;
        }
    }

    public class Conditions
    {
        internal readonly List<Condition> list = new List<Condition>();
        public int Count => list.Count;
        public Condition Add() { var c = new Condition(); list.Add(c); return c; }
        public Condition Item(int Index) => list[Index];

        internal Conditions Copy()
        {
            var n = new Conditions();
            n.list.AddRange(list.Select(c => (Condition)c.MemberwiseCopy()));
            return n;
        }

        // SQL for the conditions, adding their values to args (bound as @p0, @p1, ...).
        internal string Where(List<object> args)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < list.Count; i++)
            {
                var c = list[i];
                string col = "\"" + (c.Alias ?? "").Replace("\"", "") + "\"";
                string P(object v) { args.Add(v); return "@p" + (args.Count - 1); }
                sb.Append('(', c.BracketOpenNum);
                switch (c.Operation)
                {
                    case BoConditionOperation.co_IS_NULL: sb.Append($"({col} IS NULL OR {col} = '')"); break;
                    case BoConditionOperation.co_NOT_NULL: sb.Append($"({col} IS NOT NULL AND {col} <> '')"); break;
                    case BoConditionOperation.co_CONTAIN: sb.Append($"{col} LIKE {P("%" + c.CondVal + "%")}"); break;
                    case BoConditionOperation.co_NOT_CONTAIN: sb.Append($"{col} NOT LIKE {P("%" + c.CondVal + "%")}"); break;
                    case BoConditionOperation.co_START: sb.Append($"{col} LIKE {P(c.CondVal + "%")}"); break;
                    case BoConditionOperation.co_END: sb.Append($"{col} LIKE {P("%" + c.CondVal)}"); break;
                    case BoConditionOperation.co_BETWEEN: sb.Append($"{col} BETWEEN {P(c.CondVal)} AND {P(c.CondEndVal)}"); break;
                    case BoConditionOperation.co_NOT_BETWEEN: sb.Append($"{col} NOT BETWEEN {P(c.CondVal)} AND {P(c.CondEndVal)}"); break;
                    default:
                        string op = c.Operation == BoConditionOperation.co_GRATER_THAN ? ">" : c.Operation == BoConditionOperation.co_LESS_THAN ? "<"
                            : c.Operation == BoConditionOperation.co_GRATER_EQUAL ? ">=" : c.Operation == BoConditionOperation.co_LESS_EQUAL ? "<="
                            : c.Operation == BoConditionOperation.co_NOT_EQUAL ? "<>" : "=";
                        sb.Append($"{col} {op} {P(c.CondVal)}");
                        break;
                }
                sb.Append(')', c.BracketCloseNum);
                if (i < list.Count - 1) sb.Append(c.Relationship == BoConditionRelationship.cr_OR ? " OR " : " AND ");
            }
            return sb.ToString();
        }
    }

    public class ConditionsClass : Conditions { }

    public class Condition
    {
        public string Alias { get; set; }
        public BoConditionOperation Operation { get; set; }
        public string CondVal { get; set; } = "";
        public string CondEndVal { get; set; } = "";
        public BoConditionRelationship Relationship { get; set; }
        public int BracketOpenNum { get; set; }
        public int BracketCloseNum { get; set; }
        internal object MemberwiseCopy() => MemberwiseClone();
    }
}
