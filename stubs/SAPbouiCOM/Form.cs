// Stand-in for the UI API's Form: items, data sources and lists, loaded from the client's batch
// XML, with the record of an object-bound form added to and updated in the company database.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SAPbobsCOM;

namespace SAPbouiCOM
{
    /// <summary>
    /// The UI API's Form also has members such as Freeze and Refresh that the stub lacks, and its
    /// record is read and written here by plain SQL on the main DB data source's table rather than
    /// through the client's business objects.
    /// </summary>
    public class Form
    {
        BoFormMode mode = BoFormMode.fm_OK_MODE;
        internal Application App;
        internal Form Parent;
        internal int Opened; // order of opening (the form's instance order)
        internal string ObjectType = "", KeyColumn = "", FindButton = "1";
        internal readonly Dictionary<string, bool> menus = new Dictionary<string, bool>();
        public string UniqueID { get; internal set; }
        public string TypeEx { get; internal set; }
        public int Type => int.TryParse(TypeEx, out var t) ? t : 0;
        public string Title { get; set; } = "";
        public int Width { get; set; }
        public int Height { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int PaneLevel { get; set; }
        public bool Visible { get; set; } = true;
        public string ActiveItem { get; set; } = "";
        public string UDFFormUID { get; internal set; } = "";
        public Items Items { get; }
        public DataSources DataSources { get; } = new DataSources();
        public ChooseFromListCollection ChooseFromLists { get; } = new ChooseFromListCollection();

        internal Form(Application app) { App = app; Items = new Items(this); }

        public BoFormMode Mode
        {
            get => Parent?.Mode ?? mode;
            set
            {
                if (Parent != null) { Parent.Mode = value; return; }
                if ((value == BoFormMode.fm_ADD_MODE || value == BoFormMode.fm_FIND_MODE) && mode != value && Main != null) { Main.Clear(); Main.rows.Add(Main.NewRow()); }
                mode = value;
            }
        }

        // Typing (or code setting a field's value) puts a form in OK mode into update mode.
        internal void Touch() { if (Mode == BoFormMode.fm_OK_MODE) Mode = BoFormMode.fm_UPDATE_MODE; }

        internal DBDataSource Main => DataSources.DBDataSources.Count > 0 ? DataSources.DBDataSources.Item(0) : null;

        public void Close() => App.CloseForm(this);
        public void Select() => App.Activate(this);
        /// <summary>
        /// EnableMenu only records the flag in the menus dictionary here, where the client would
        /// enable or disable the menu entry itself.
        /// </summary>
        public void EnableMenu(string MenuUID, bool EnableFlag) => menus[MenuUID] = EnableFlag;

        internal static IEnumerable<string> ColumnNames(System.Data.DataTable cols) =>
            cols.Rows.Cast<System.Data.DataRow>().Select(r => (cols.Columns.Contains("name") ? r["name"] : r[0]).ToString());

        // Loads the main record by its key (FORM_DATA_LOAD's action).
        internal void LoadRecord(string key)
        {
            Main.Load(CompanyDb.Query($"SELECT * FROM \"{Main.TableName}\" WHERE \"{Key}\" = @p0", key));
            if (Main.Size == 0) throw new Exception($"Record {key} not found in {Main.TableName}");
            mode = BoFormMode.fm_OK_MODE;
        }

        internal string Key => KeyColumn != "" ? KeyColumn : Main.TableName.StartsWith("@") ? "Code" : "DocEntry";

        // Adds the main record; a missing numeric key (and DocEntry/DocNum) gets the next number.
        internal string AddRecord()
        {
            var db = Main;
            foreach (var c in db.columns.Where(c => db.GetValue(c, db.Offset) == "" &&
                (string.Equals(c, Key, StringComparison.OrdinalIgnoreCase) && (db.IsNumeric(c) || Main.TableName.StartsWith("@"))
                 || (c.Equals("DocEntry", StringComparison.OrdinalIgnoreCase) || c.Equals("DocNum", StringComparison.OrdinalIgnoreCase)) && db.IsNumeric(c))))
            {
                var max = CompanyDb.Query($"SELECT MAX(CAST(\"{c}\" AS INTEGER)) FROM \"{db.TableName}\"").Rows[0][0];
                // In the stub a missing key, DocEntry or DocNum becomes the column's highest
                // existing value plus one, for example 41 when the highest is 40, or 1 on an empty
                // table; no numbering series is consulted.
                db.SetValue(c, db.Offset, ((max is DBNull ? 0 : Convert.ToInt64(max)) + 1).ToString());
            }
            var cols = db.columns.ToList();
            CompanyDb.Execute($"INSERT INTO \"{db.TableName}\" ({string.Join(", ", cols.Select(c => "\"" + c + "\""))}) VALUES ({string.Join(", ", cols.Select((c, i) => "@p" + i))})",
                cols.Select(c => db.DbValue(c, db.Offset)).ToArray());
            return db.GetValue(Key, db.Offset);
        }

        // Find mode's search: the key of the first record matching the values typed into the form's bound fields.
        internal string FindKey()
        {
            var db = Main;
            var cols = Items.list.Where(i => i.DataBind.DataBound && string.Equals(i.DataBind.TableName, db.TableName, StringComparison.OrdinalIgnoreCase)
                && i.DataBind.Alias != "" && i.Value != "").Select(i => i.DataBind.Alias).Distinct().ToList();
            string where = cols.Count == 0 ? "" : " WHERE " + string.Join(" AND ", cols.Select((c, n) => $"\"{c}\" = @p{n}"));
            // Where several records match, the stub takes the one with the lowest key, whereas the
            // B1 client offers a list of the matching records to choose from.
            var t = CompanyDb.Query($"SELECT \"{Key}\" FROM \"{db.TableName}\"{where} ORDER BY \"{Key}\" LIMIT 1", cols.Select(c => db.DbValue(c, db.Offset)).ToArray());
            return t.Rows.Count > 0 ? t.Rows[0][0].ToString() : null;
        }

        internal void UpdateRecord()
        {
            var db = Main;
            var cols = db.columns.Where(c => !c.Equals(Key, StringComparison.OrdinalIgnoreCase)).ToList();
            var args = cols.Select(c => db.DbValue(c, db.Offset)).ToList();
            args.Add(db.DbValue(Key, db.Offset));
            CompanyDb.Execute($"UPDATE \"{db.TableName}\" SET {string.Join(", ", cols.Select((c, i) => $"\"{c}\" = @p{i}"))} WHERE \"{Key}\" = @p{cols.Count}", args.ToArray());
        }

        // Builds a form from one <form> element of the client's batch XML.
        internal static Form FromXml(Application app, XElement x, string uid)
        {
            string A(XElement e, string n, string d = "") => e?.Attribute(n)?.Value ?? d;
            int I(XElement e, string n, int d = 0) => int.TryParse(A(e, n), out var v) ? v : d;
            var f = new Form(app)
            {
                UniqueID = uid ?? A(x, "uid", A(x, "FormType")), TypeEx = A(x, "FormType"), Title = A(x, "title"),
                Width = I(x, "width"), Height = I(x, "height"), ObjectType = A(x, "ObjectType"), KeyColumn = A(x, "KeyColumn"), FindButton = A(x, "FindButton", "1"), PaneLevel = I(x, "pane")
            };
            var ds = x.Element("datasources");
            foreach (var d in ds?.Descendants("dbdatasources").Descendants("datasource") ?? Enumerable.Empty<XElement>())
                f.DataSources.DBDataSources.Add(A(d, "tablename"));
            foreach (var d in ds?.Descendants("userdatasources").Descendants("datasource") ?? Enumerable.Empty<XElement>())
                f.DataSources.UserDataSources.Add(A(d, "uid"), (BoDataType)Enum.ToObject(typeof(BoDataType), I(d, "type", 9)), I(d, "size"));
            foreach (var d in ds?.Descendants("DataTable") ?? Enumerable.Empty<XElement>())
            {
                var dt = f.DataSources.DataTables.Add(A(d, "Uid"));
                foreach (var c in d.Descendants("Column"))
                    dt.Columns.Add(A(c, "Uid"), (BoFieldsType)Enum.ToObject(typeof(BoFieldsType), I(c, "Type", 1)), I(c, "MaxLength"));
            }
            foreach (var e in x.Element("items")?.Descendants("item") ?? Enumerable.Empty<XElement>())
            {
                var it = f.Items.Add(A(e, "uid"), (BoFormItemTypes)I(e, "type", 16));
                it.Left = I(e, "left"); it.Top = I(e, "top"); it.Width = I(e, "width"); it.Height = I(e, "height");
                it.Visible = A(e, "visible", "1") != "0"; it.Enabled = A(e, "enabled", "1") != "0";
                it.FromPane = I(e, "from_pane"); it.ToPane = I(e, "to_pane"); it.LinkTo = A(e, "linkto");
                it.Description = A(e, "description"); it.AffectsFormMode = A(e, "AffectsFormMode", "1") != "0"; it.Pane = I(e, "pane");
                var s = e.Element("specific");
                Spec(it, s);
                if (it.Type == BoFormItemTypes.it_MATRIX && s != null)
                {
                    var m = (Matrix)it.Specific;
                    if (s.Attribute("SelectionMode") != null) m.SelectionMode = (BoMatrixSelect)I(s, "SelectionMode");
                    foreach (var c in s.Descendants("column"))
                    {
                        var col = m.Columns.Add(A(c, "uid"), (BoFormItemTypes)I(c, "type", 16));
                        col.Title = A(c, "title"); col.Width = I(c, "width");
                        col.Editable = A(c, "editable", "1") != "0"; col.Visible = A(c, "visible", "1") != "0";
                        Spec(col, c);
                    }
                }
            }
            foreach (var c in x.Descendants("ChooseFromList"))
                f.ChooseFromLists.Add(new ChooseFromListCreationParams { UniqueID = A(c, "UniqueID"), ObjectType = A(c, "ObjectType"), MultiSelection = A(c, "MultiSelection") == "1" });
            f.mode = x.Attribute("mode") != null ? (BoFormMode)I(x, "mode") : f.ObjectType != "" ? BoFormMode.fm_ADD_MODE : BoFormMode.fm_OK_MODE;
            if (f.mode == BoFormMode.fm_ADD_MODE && f.Main != null) f.Main.rows.Add(f.Main.NewRow());
            return f;

            void Spec(ItemBase b, XElement s)
            {
                if (s == null) return;
                b.Caption = A(s, "caption", A(s, "title")); b.ValOn = A(s, "val_on", "Y"); b.ValOff = A(s, "val_off", "N");
                b.CflUid = A(s, "ChooseFromListUID"); b.CflAlias = A(s, "ChooseFromListAlias");
                foreach (var v in s.Elements("ValidValues").Descendants("ValidValue")) b.ValidValues.Add(A(v, "value"), A(v, "description"));
                var db = s.Element("databind");
                if (db != null && A(db, "databound") == "1") b.DataBind.SetBound(true, A(db, "table"), A(db, "alias"));
            }
        }
    }

    public class Items
    {
        readonly Form form;
        internal readonly List<Item> list = new List<Item>();
        internal Items(Form f) { form = f; }
        public int Count => list.Count;

        public Item Add(string UniqueID, BoFormItemTypes Type)
        {
            if (list.Any(i => i.UniqueID == UniqueID)) throw new Exception("Item already exists: " + UniqueID);
            var it = new Item { UniqueID = UniqueID, Type = Type, Form = form };
            list.Add(it);
            return it;
        }

        public Item Item(object Index) => Index is int i ? list[i]
            : list.FirstOrDefault(x => x.UniqueID == Index.ToString()) ?? throw new Exception("Item - Invalid item: " + Index);
    }
}
