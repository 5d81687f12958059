// Stand-in for the UI API's items and their controls (edit text, combo box, check box, button,
// folder, linked button, static text): values live in the bound data source or the matrix cell.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SAPbouiCOM
{
    // What items and matrix columns share: binding, list, check box values, valid values.
    public abstract class ItemBase
    {
        public string UniqueID { get; internal set; }
        public BoFormItemTypes Type { get; internal set; }
        public string Description { get; set; } = "";
        public int Width { get; set; }
        public bool Visible { get; set; } = true;
        public DataBind DataBind { get; } = new DataBind();
        internal string Caption = "", ValOn = "Y", ValOff = "N", CflUid = "", CflAlias = "";
        internal ValidValues ValidValues = new ValidValues();
    }

    public class DataBind
    {
        public bool DataBound { get; private set; }
        public string TableName { get; private set; } = "";
        public string Alias { get; private set; } = "";
        public void SetBound(bool bound, string table = "", string alias = "") { DataBound = bound; TableName = table ?? ""; Alias = alias ?? ""; }
        public void Bind(string table, string alias) => SetBound(true, table, alias);
    }

    public class Item : ItemBase
    {
        object specific;
        string own = "";
        internal Form Form;
        internal int Pane;
        public int Left { get; set; }
        public int Top { get; set; }
        public int Height { get; set; }
        public int FromPane { get; set; }
        public int ToPane { get; set; }
        public bool Enabled { get; set; } = true;
        public string LinkTo { get; set; } = "";
        public bool AffectsFormMode { get; set; } = true;

        public object Specific => specific ?? (specific = Make());

        object Make()
        {
            switch (Type)
            {
                case BoFormItemTypes.it_BUTTON: return new Button(this);
                case BoFormItemTypes.it_STATIC: return new StaticText(this);
                case BoFormItemTypes.it_FOLDER: return new Folder(this);
                case BoFormItemTypes.it_COMBO_BOX: return new ComboBox(this);
                case BoFormItemTypes.it_LINKED_BUTTON: return new LinkedButton(this);
                case BoFormItemTypes.it_CHECK_BOX: return new CheckBox(this);
                case BoFormItemTypes.it_MATRIX: return new Matrix(this);
                default: return new EditText(this);
            }
        }

        /// <summary>
        /// ClickType is ignored here, so every call acts as one plain click. In the UI API this
        /// argument picks the kind of click, such as regular or double.
        /// </summary>
        public void Click(int ClickType = 0) => Form.App.ClickItem(Form, this, null, -1);

        /// <summary>
        /// This stub's body is empty, so auto-managed attributes never change an item's state when
        /// the form mode changes. In the UI API this call sets the given attribute for the listed
        /// form modes.
        /// </summary>
        public void SetAutoManagedAttribute(BoAutoManagedAttr attribute, int modes, BoModeVisualBehavior value) { }

        internal bool Shown => Visible && (FromPane == 0 && ToPane == 0 || Form.PaneLevel >= FromPane && Form.PaneLevel <= ToPane);

        // The value of the item's data: its user data source, its DB data source field, or its own.
        internal string Value
        {
            get
            {
                if (!DataBind.DataBound || DataBind.Alias == "") return own;
                if (DataBind.TableName == "") return Form.DataSources.UserDataSources.Item(DataBind.Alias).Value;
                var db = Form.DataSources.DBDataSources.Item(DataBind.TableName);
                return db.Size > db.Offset ? db.GetValue(DataBind.Alias, db.Offset) : "";
            }
            set
            {
                if (!DataBind.DataBound || DataBind.Alias == "") own = value ?? "";
                else if (DataBind.TableName == "") Form.DataSources.UserDataSources.Item(DataBind.Alias).Value = value;
                else
                {
                    var db = Form.DataSources.DBDataSources.Item(DataBind.TableName);
                    if (db.Size == 0) db.rows.Add(db.NewRow());
                    db.SetValue(DataBind.Alias, db.Offset, value);
                }
            }
        }
    }

    // A control over an item, or over a matrix cell when Column is set.
    public abstract class SpecificBase
    {
        internal Item Item; internal Column Column; internal int Row;
        internal ItemBase Field => (ItemBase)Column ?? Item;
        internal string Get() => Column != null ? Column.Matrix.Cell(Row, Column) : Item.Value;
        internal void Set(string v)
        {
            if (Column != null) Column.Matrix.SetCell(Row, Column, v); else Item.Value = v;
            if (Item?.AffectsFormMode ?? true) (Item?.Form ?? Column.Matrix.Item.Form).Touch();
        }
        public DataBind DataBind => Field.DataBind;
        public string Caption { get => Field.Caption; set => Field.Caption = value; }
    }

    public class EditText : SpecificBase
    {
        internal EditText(Item item) { Item = item; }
        internal EditText(Column c, int row) { Column = c; Row = row; }
        public string Value { get => Get(); set => Set(value); }
        /// <summary>
        /// Value and String read and write the same text here. In the UI API, String is the
        /// displayed form, which differs from Value for formatted fields such as dates and amounts.
        /// </summary>
        public string String { get => Get(); set => Set(value); }
        public string ChooseFromListUID { get => Field.CflUid; set => Field.CflUid = value; }
        public string ChooseFromListAlias { get => Field.CflAlias; set => Field.CflAlias = value; }
    }

    public class StaticText : SpecificBase { internal StaticText(Item item) { Item = item; } }
    public class Button : SpecificBase { internal Button(Item item) { Item = item; } }

    public class LinkedButton : SpecificBase
    {
        internal LinkedButton(Item item) { Item = item; }
    }

    public class Folder : SpecificBase
    {
        internal Folder(Item item) { Item = item; }
        public bool Selected => Item.Form.PaneLevel == Item.Pane;
        public void Select() { if (Item.Pane != 0) Item.Form.PaneLevel = Item.Pane; }
        public string ValOn { get => Field.ValOn; set => Field.ValOn = value; }
        public string ValOff { get => Field.ValOff; set => Field.ValOff = value; }
    }

    public class CheckBox : SpecificBase
    {
        internal CheckBox(Item item) { Item = item; }
        internal CheckBox(Column c, int row) { Column = c; Row = row; }
        public bool Checked { get => Get() == Field.ValOn; set => Set(value ? Field.ValOn : Field.ValOff); }
        public string ValOn { get => Field.ValOn; set => Field.ValOn = value; }
        public string ValOff { get => Field.ValOff; set => Field.ValOff = value; }
        public string Value => Get();
    }

    public class ComboBox : SpecificBase
    {
        internal ComboBox(Item item) { Item = item; }
        internal ComboBox(Column c, int row) { Column = c; Row = row; }
        public ValidValues ValidValues => Field.ValidValues;
        public string Value => Get();
        public ValidValue Selected => ValidValues.list.FirstOrDefault(v => v.Value == Get());

        public void Select(object Index, BoSearchKey SearchKey = BoSearchKey.psk_Index)
        {
            var list = ValidValues.list;
            ValidValue v = SearchKey == BoSearchKey.psk_Index ? list[Convert.ToInt32(Index)]
                : list.FirstOrDefault(x => (SearchKey == BoSearchKey.psk_ByValue ? x.Value : x.Description) == Index.ToString());
            if (v == null && Index.ToString() != "") throw new Exception("Value not found: " + Index);
            Set(v?.Value ?? "");
        }
    }

    public class ValidValues
    {
        internal readonly List<ValidValue> list = new List<ValidValue>();
        public int Count => list.Count;
        public ValidValue Add(string Value, string Description)
        {
            if (list.Any(v => v.Value == Value)) throw new Exception("Valid value already exists: " + Value);
            var vv = new ValidValue { Value = Value, Description = Description };
            list.Add(vv);
            return vv;
        }
        public ValidValue Item(object Index) => Index is int i ? list[i] : list.First(v => v.Value == Index.ToString());
        public void Remove(object Index, BoSearchKey SearchKey = BoSearchKey.psk_Index) =>
            list.Remove(SearchKey == BoSearchKey.psk_Index ? list[Convert.ToInt32(Index)]
                : list.First(v => (SearchKey == BoSearchKey.psk_ByValue ? v.Value : v.Description) == Index.ToString()));
    }

    public class ValidValue
    {
        public string Value { get; internal set; }
        public string Description { get; internal set; }
    }
}
