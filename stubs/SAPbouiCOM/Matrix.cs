// Stand-in for the UI API's Matrix: rows of cell values shown from, and written back to, a data
// table or DB data source, with row selection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SAPbouiCOM
{
    public class Matrix : SpecificBase
    {
        internal readonly List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
        internal readonly SortedSet<int> selected = new SortedSet<int>();
        internal Matrix(Item item) { Item = item; Columns = new Columns(this); }
        public Columns Columns { get; }
        public int RowCount => rows.Count;
        public int VisualRowCount => rows.Count;
        public BoMatrixSelect SelectionMode { get; set; } = BoMatrixSelect.ms_Auto;

        internal string Cell(int row, Column c) => Line(row).TryGetValue(c.UniqueID, out var v) ? v : "";
        internal void SetCell(int row, Column c, string v) => Line(row)[c.UniqueID] = v ?? "";
        Dictionary<string, string> Line(int row) =>
            row >= 1 && row <= rows.Count ? rows[row - 1] : throw new Exception($"Row {row} out of range in matrix {Item.UniqueID}");

        public void AddRow(int RowCount = 1, int Position = -1)
        {
            for (int n = 0; n < RowCount; n++)
            {
                var r = Columns.list.ToDictionary(c => c.UniqueID, c => c.Type == BoFormItemTypes.it_CHECK_BOX ? c.ValOff : "");
                if (Position < 0 || Position >= rows.Count) rows.Add(r); else rows.Insert(Position + n, r);
            }
        }

        public void DeleteRow(int Row)
        {
            rows.RemoveAt(Row - 1);
            var s = selected.Where(x => x != Row).Select(x => x > Row ? x - 1 : x).ToList();
            selected.Clear(); s.ForEach(x => selected.Add(x));
        }

        public void Clear() { rows.Clear(); selected.Clear(); }

        // The data table or DB data source the bound columns name.
        (DataTable dt, DBDataSource db) Source()
        {
            var ds = Item.Form.DataSources;
            foreach (var c in Columns.list.Where(c => c.DataBind.DataBound && c.DataBind.TableName != ""))
            {
                var dt = ds.DataTables.Find(c.DataBind.TableName);
                if (dt != null) return (dt, null);
                return (null, ds.DBDataSources.Item(c.DataBind.TableName));
            }
            return (null, null);
        }

        IEnumerable<Column> Bound(string table) => Columns.list.Where(c => c.DataBind.DataBound && c.DataBind.TableName == table && c.DataBind.Alias != "");

        public void LoadFromDataSource()
        {
            var (dt, db) = Source();
            if (dt == null && db == null) return;
            rows.Clear(); selected.Clear();
            int n = dt?.Rows.Count ?? db.Size;
            AddRow(n);
            for (int r = 0; r < n; r++)
                foreach (var c in Bound(dt?.UniqueID ?? db.TableName))
                    rows[r][c.UniqueID] = dt != null ? Conv.Show(dt.GetValue(c.DataBind.Alias, r)) : db.GetValue(c.DataBind.Alias, r);
        }

        /// <summary>
        /// AutoResize is ignored in this stub; the UI API's LoadFromDataSourceEx uses it to decide
        /// whether columns are resized to the loaded data.
        /// </summary>
        public void LoadFromDataSourceEx(bool AutoResize = true) => LoadFromDataSource();

        public void FlushToDataSource()
        {
            var (dt, db) = Source();
            if (dt != null)
            {
                while (dt.Rows.Count < rows.Count) dt.Rows.Add();
                while (dt.Rows.Count > rows.Count) dt.Rows.Remove(dt.Rows.Count - 1);
                for (int r = 0; r < rows.Count; r++)
                    foreach (var c in Bound(dt.UniqueID)) dt.SetValue(c.DataBind.Alias, r, Cell(r + 1, c));
            }
            else if (db != null)
            {
                while (db.Size < rows.Count) db.rows.Add(db.NewRow());
                while (db.Size > rows.Count) db.rows.RemoveAt(db.Size - 1);
                for (int r = 0; r < rows.Count; r++)
                    foreach (var c in Bound(db.TableName)) db.SetValue(c.DataBind.Alias, r, Cell(r + 1, c));
            }
        }

        public void SelectRow(int Row, bool Select, bool MultiSelect)
        {
            if (Select && !MultiSelect) selected.Clear();
            if (Select) selected.Add(Row); else selected.Remove(Row);
        }

        public bool IsRowSelected(int Row) => selected.Contains(Row);


        /// <summary>
        /// Does nothing in this stub, whereas the UI API's SetCellFocus moves the input focus to
        /// the given cell.
        /// </summary>
        public void SetCellFocus(int Row, int ColumnIndex) { }
    }

    public class Columns
    {
        readonly Matrix matrix;
        internal readonly List<Column> list = new List<Column>();
        internal Columns(Matrix m) { matrix = m; }
        public int Count => list.Count;

        public Column Add(string UniqueID, BoFormItemTypes ColumnType)
        {
            var c = new Column(matrix) { UniqueID = UniqueID, Type = ColumnType };
            list.Add(c);
            foreach (var r in matrix.rows) r[UniqueID] = "";
            return c;
        }

        public Column Item(object Index) => Index is int i ? list[i]
            : list.FirstOrDefault(c => c.UniqueID == Index.ToString()) ?? throw new Exception("Column not found: " + Index);
    }

    public class Column : ItemBase
    {
        internal readonly Matrix Matrix;
        internal Column(Matrix m) { Matrix = m; Cells = new Cells(this); }
        public string Title { get => Caption; set => Caption = value; }
        public bool Editable { get; set; } = true;
        public ColumnTitle TitleObject { get; } = new ColumnTitle();
        public Cells Cells { get; }
        public string ChooseFromListUID { get => CflUid; set => CflUid = value; }
        public string ChooseFromListAlias { get => CflAlias; set => CflAlias = value; }
        public new ValidValues ValidValues => base.ValidValues;
        public new string ValOn { get => base.ValOn; set => base.ValOn = value; }
        public new string ValOff { get => base.ValOff; set => base.ValOff = value; }
    }

    public class ColumnTitle
    {
        public string Caption { get; set; } = "";
        public bool Sortable { get; set; }
    }

    public class Cells
    {
        readonly Column column;
        internal Cells(Column c) { column = c; }
        public Cell Item(object Index) => new Cell(column, Convert.ToInt32(Index));
    }

    public class Cell
    {
        readonly Column column; readonly int row;
        internal Cell(Column c, int r) { column = c; row = r; }
        public object Specific => column.Type == BoFormItemTypes.it_CHECK_BOX ? new CheckBox(column, row)
            : column.Type == BoFormItemTypes.it_COMBO_BOX ? (object)new ComboBox(column, row) : new EditText(column, row);
    }
}
