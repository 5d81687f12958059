// Stand-in for the client itself: reads one typed command a line from standard input on the UI
// thread, acts as a user would (typing, clicking, choosing, menus) and prints what the client shows.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace SAPbouiCOM
{
    public partial class Application
    {
        // Starts reading commands; each runs on the thread that called Start (the UI thread).
        public void Start()
        {
            Console.SetOut(new StreamWriter(Console.OpenStandardOutput(), new UTF8Encoding(false)) { AutoFlush = true });
            var ui = new System.Windows.Forms.Control();
            ui.CreateControl();
            var handle = ui.Handle;
            new Thread(() =>
            {
                string line;
                var input = new StreamReader(Console.OpenStandardInput(), new UTF8Encoding(false));
                while ((line = input.ReadLine()) != null && line.Trim() != "quit")
                    if (line.Trim() != "") RunCommand(ui, input, () => Execute(line));
                ui.Invoke((Action)(() => { AppEvent?.Invoke(BoAppEventTypes.aet_ShutDown); System.Windows.Forms.Application.Exit(); }));
                Environment.Exit(0);
            }) { IsBackground = true }.Start();
        }

        public void Execute(string line)
        {
            try { Command(line.Trim()); }
            catch (Exception e) { Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
        }

        static string[] Take(string s, int n)
        {
            var p = (s ?? "").Trim().Split(new[] { ' ' }, n, StringSplitOptions.RemoveEmptyEntries);
            return p.Length < n ? p.Concat(Enumerable.Repeat("", n - p.Length)).ToArray() : p;
        }

        void Command(string line)
        {
            var c = Take(line, 2);
            string rest = c[1];
            switch (c[0])
            {
                case "menu": MenuClick(rest); break;
                case "open": var o = Take(rest, 2); OpenSystemForm(o[0], o[1] == "" ? null : o[1]); break;
                case "form": Activate(Forms.Item(rest)); break;
                case "set": Cell(rest, 1, (f, it, m, col, row, v) => Type(f, it, m, col, row, v)); break;
                case "key": Cell(rest, 1, (f, it, m, col, row, v) => Pair(b => Key(ItemEv(f, BoEventTypes.et_KEY_DOWN, b, it.UniqueID, col, row), v))); break;
                case "click": Cell(rest, 0, (f, it, m, col, row, v) => { if (!it.Enabled) throw new Exception("Item " + it.UniqueID + " is disabled"); ClickItem(f, it, col, row); }); break;
                case "choose": Cell(rest, 1, Choose); break;
                case "rclick": Cell(rest, 0, (f, it, m, col, row, v) => Pair(b => new ContextMenuInfo
                    { FormUID = f.UniqueID, ItemUID = it.UniqueID, ColUID = col, Row = row, EventType = BoEventTypes.et_RIGHT_CLICK, BeforeAction = b, ActionSuccess = !b })); break;
                case "show": Show(Active); break;
                case "close": Active.Close(); break;
                case "language":
                    ChangeLanguage(int.TryParse(rest, out var n) ? (BoLanguages)n
                        : (BoLanguages)Enum.Parse(typeof(BoLanguages), rest.StartsWith("ln_") ? rest : "ln_" + rest, true));
                    break;
                default: throw new Exception("unknown command: " + c[0]);
            }
        }

        static ItemEvent Key(ItemEvent e, string code) { e.CharPressed = int.Parse(code); return e; }

        // Splits "<item> [<column> <row>] <value...>" (the column and row only for a matrix).
        void Cell(string rest, int values, Action<Form, Item, Matrix, string, int, string> act)
        {
            var f = Active;
            var a = Take(rest, 2);
            var it = f.Items.Item(a[0]);
            if (it.Type != BoFormItemTypes.it_MATRIX) { act(f, it, null, "", -1, a[1]); return; }
            var b = Take(a[1], 3);
            var m = (Matrix)it.Specific;
            if (b[0] == "" || values == 0 && b[1] == "") { act(f, it, m, "", -1, a[1]); return; }
            if (b[0] != "#") m.Columns.Item(b[0]);
            act(f, it, m, b[0], int.Parse(b[1]), b[2]);
        }

        void Type(Form f, Item it, Matrix m, string col, int row, string v)
        {
            string old;
            if (m != null)
            {
                var c = m.Columns.Item(col);
                if (!c.Editable || !it.Enabled) throw new Exception($"Column {col} of {it.UniqueID} is not editable");
                old = m.Cell(row, c);
                m.SetCell(row, c, v);
            }
            else
            {
                if (!it.Enabled) throw new Exception("Item " + it.UniqueID + " is disabled");
                if (it.Type == BoFormItemTypes.it_COMBO_BOX && it.ValidValues.Count > 0 && v != "")
                    v = (it.ValidValues.list.FirstOrDefault(x => x.Value == v) ?? it.ValidValues.list.FirstOrDefault(x => x.Description == v)
                        ?? throw new Exception("Value not found: " + v)).Value;
                old = it.Value;
                it.Value = v;
            }
            if (it.AffectsFormMode) f.Touch();
            Pair(b => { var e = ItemEv(f, BoEventTypes.et_LOST_FOCUS, b, it.UniqueID, col, row); e.ItemChanged = old != v; return e; });
        }

        void Choose(Form f, Item it, Matrix m, string col, int row, string key)
        {
            ItemBase fld = m != null ? (ItemBase)m.Columns.Item(col) : it;
            if (fld.CflUid == "") throw new Exception("No choose-from-list on " + it.UniqueID);
            var cfl = f.ChooseFromLists.Item(fld.CflUid);
            DataTable sel = null;
            Pair(b =>
            {
                var e = ItemEv(new ChooseFromListEvent(), f, BoEventTypes.et_CHOOSE_FROM_LIST, b, it.UniqueID, col, row);
                e.ChooseFromListUID = cfl.UniqueID;
                e.SelectedObjects = b ? null : sel;
                return e;
            }, () => sel = cfl.Select(key, fld.CflAlias));
        }

        internal void ClickItem(Form f, Item it, string col, int row)
        {
            var mode = f.Mode;
            var m = it.Specific as Matrix;
            var c = m != null && col != "" && col != "#" ? m.Columns.Item(col) : null;
            bool cellCheck = c != null && c.Type == BoFormItemTypes.it_CHECK_BOX && c.Editable && it.Enabled;
            bool press = cellCheck || new[] { BoFormItemTypes.it_BUTTON, BoFormItemTypes.it_CHECK_BOX, BoFormItemTypes.it_FOLDER,
                BoFormItemTypes.it_LINKED_BUTTON, BoFormItemTypes.it_OPTION_BUTTON }.Contains(it.Type);
            if (!Pair(b => ItemEv(f, BoEventTypes.et_CLICK, b, it.UniqueID, col, row), () =>
            {
                if (m == null || row < 1) return;
                if (cellCheck) new CheckBox(c, row).Checked = !new CheckBox(c, row).Checked;
                else if (m.SelectionMode == BoMatrixSelect.ms_Single || !m.IsRowSelected(row)) m.SelectRow(row, true, m.SelectionMode != BoMatrixSelect.ms_Single);
                else m.SelectRow(row, false, true);
            })) return;
            if (press && forms.Contains(f)) Pair(b => ItemEv(f, BoEventTypes.et_ITEM_PRESSED, b, it.UniqueID, col, row), () => Press(f, it, mode, cellCheck));
        }

        // The client's own action for a pressed item; "1" acts by the mode the form had when clicked.
        void Press(Form f, Item it, BoFormMode mode, bool cellCheck)
        {
            if (cellCheck) return;
            if (it.Specific is CheckBox cb) { cb.Checked = !cb.Checked; return; }
            if (it.Specific is Folder fo) { fo.Select(); return; }
            if (!(it.Specific is Button) || !forms.Contains(f)) return;
            if (it.UniqueID == "2") { f.Close(); return; }
            bool bound = f.ObjectType != "" && f.Main != null;
            if (mode == BoFormMode.fm_FIND_MODE && bound && (it.UniqueID == "1" || it.UniqueID == f.FindButton))
            {
                string found = f.FindKey();
                // This message, and the success messages below, are fixed Portuguese text whatever
                // language ChangeLanguage sets. The real client shows its status-bar messages in
                // the current interface language.
                if (found == null) Status("Nenhum registro correspondente encontrado", BoStatusBarMessageType.smt_Error);
                else Pair(b => DataEv(f, BoEventTypes.et_FORM_DATA_LOAD, b, found), () => f.LoadRecord(found));
                return;
            }
            if (it.UniqueID != "1") return;
            if (mode == BoFormMode.fm_OK_MODE) f.Close();
            else if (mode == BoFormMode.fm_ADD_MODE && bound)
            {
                string key = "";
                if (!Pair(b => DataEv(f, BoEventTypes.et_FORM_DATA_ADD, b, key), () => key = f.AddRecord())) return;
                Status("Operação concluída com êxito", BoStatusBarMessageType.smt_Success);
                f.Main.Clear();
                f.Main.rows.Add(f.Main.NewRow());
            }
            else if (mode == BoFormMode.fm_UPDATE_MODE && bound)
            {
                string key = f.Main.GetValue(f.Key, f.Main.Offset);
                if (!Pair(b => DataEv(f, BoEventTypes.et_FORM_DATA_UPDATE, b, key), f.UpdateRecord)) return;
                Status("Operação concluída com êxito", BoStatusBarMessageType.smt_Success);
                f.Mode = BoFormMode.fm_OK_MODE;
            }
            else if (mode != BoFormMode.fm_FIND_MODE && forms.Contains(f)) f.Mode = BoFormMode.fm_OK_MODE;
        }

        void MenuClick(string uid)
        {
            Menus.Item(uid);
            var f = forms.LastOrDefault()?.Parent ?? forms.LastOrDefault();
            Pair(b => new MenuEvent { MenuUID = uid, BeforeAction = b }, () =>
            {
                if (f == null) return;
                if (uid == "1281") f.Mode = BoFormMode.fm_FIND_MODE;
                if (uid == "1282") f.Mode = BoFormMode.fm_ADD_MODE;
                if (uid == "1293")
                    foreach (var m in f.Items.list.Select(i => i.Specific as Matrix).Where(m => m != null))
                        foreach (int r in m.selected.Reverse().ToList()) m.DeleteRow(r);
            });
        }

        // Opens a system form from Forms/<type>.xml beside the add-on, with its user-fields side form.
        void OpenSystemForm(string type, string key)
        {
            var path = Path.Combine(System.Windows.Forms.Application.StartupPath, "Forms", type + ".xml");
            var f = Form.FromXml(this, XDocument.Load(path).Descendants("form").First(), NewUid("F_" + (formCount + 1)));
            if (f.Main != null)
            {
                var udf = new Form(this) { UniqueID = f.UniqueID + "_UDF", TypeEx = "-" + f.TypeEx, Parent = f };
                udf.DataSources.DBDataSources.list.Add(f.Main);
                foreach (var col in f.Main.columns.Where(x => x.StartsWith("U_")))
                    udf.Items.Add(col, BoFormItemTypes.it_EDIT).DataBind.SetBound(true, f.Main.TableName, col);
                f.UDFFormUID = udf.UniqueID;
                forms.Add(udf);
            }
            if (OpenForm(f, key) == null) forms.RemoveAll(x => x.Parent == f);
        }

        static readonly string[] Kinds = { "button:4", "static:8", "edit:16", "folder:99", "combo:113", "link:116", "extedit:118", "check:121", "matrix:127" };

        static void Show(Form f)
        {
            Console.WriteLine($"form {f.TypeEx} {f.UniqueID} {f.Mode}");
            if (f.UDFFormUID != "") Console.WriteLine($"  (user fields: {f.UDFFormUID})");
            foreach (var it in f.Items.list)
            {
                string kind = Kinds.FirstOrDefault(k => k.EndsWith(":" + (int)it.Type))?.Split(':')[0] ?? it.Type.ToString();
                string flags = (it.Enabled ? "" : " (disabled)") + (it.Shown ? "" : " (hidden)");
                if (it.Specific is Matrix m)
                {
                    Console.WriteLine($"  {it.UniqueID} [{kind}] {m.RowCount} rows{flags}");
                    var cols = m.Columns.list.Where(c => c.Visible && !(c.UniqueID == "#" && !c.DataBind.DataBound)).ToList();
                    for (int r = 1; r <= m.RowCount; r++)
                        Console.WriteLine($"    {r}: " + string.Join(" | ", cols.Select(c => c.UniqueID + "=" + m.Cell(r, c))) + (m.IsRowSelected(r) ? " (selected)" : ""));
                    continue;
                }
                string v = it.Specific is Button || it.Specific is StaticText || it.Specific is Folder ? it.Caption
                    : it.Specific is LinkedButton ? "" : it.Value;
                if (it.Specific is ComboBox && it.ValidValues.Count > 0)
                    v += " (options: " + string.Join(", ", it.ValidValues.list.Select(x => x.Value + "=" + x.Description)) + ")";
                Console.WriteLine($"  {it.UniqueID} [{kind}] = {v}{flags}");
            }
        }
    }
}
