// Stand-in for the UI API's Application: the client's forms, menus, status bar and message boxes,
// driven by typed commands; it raises the events (before, then after) that the add-on listens to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SAPbouiCOM
{
    public delegate bool UIEventHandler(object pVal);

    public partial class Application
    {
        internal readonly List<Form> forms = new List<Form>();
        internal readonly Dictionary<string, MenuItem> menuMap = new Dictionary<string, MenuItem>();
        int formCount;
        public Forms Forms { get; }
        public Menus Menus { get; }
        public StatusBar StatusBar { get; }
        /// <summary>
        /// A fixed starting language here, changed only through ChangeLanguage; in the UI API this
        /// reports the language set in the running client.
        /// </summary>
        public BoLanguages Language { get; private set; } = BoLanguages.ln_Portuguese_Br;

        // Item, menu, form data and right-click events; a before-handler's false stops the action.
        public event UIEventHandler UIEvent;
        public event Action<BoAppEventTypes> AppEvent;
        public event Action<string, BoStatusBarMessageType> StatusBarEvent;
        public event Func<BoProgressBarEventTypes, bool, bool> ProgressBarEvent;

        public Application()
        {
            Forms = new Forms(this);
            Menus = new Menus(this);
            StatusBar = new StatusBar(this);
            var modules = Menus.Add("43520", "Módulos", BoMenuType.mt_POPUP);
            var data = Menus.Add("1280", "Dados", BoMenuType.mt_POPUP);
            string[] std = { "Localizar", "Adicionar", "Remover", "Cancelar", "Restaurar", "Fechar", "Duplicar", "Próximo registro",
                "Registro anterior", "Primeiro registro", "Último registro", "Adicionar linha", "Eliminar linha" };
            for (int i = 0; i < std.Length; i++) data.SubMenus.Add((1281 + i).ToString(), std[i], BoMenuType.mt_STRING);
        }

        /// <summary>
        /// No box is shown and 1 is always returned whatever the captions and DefaultBtn are, while
        /// the UI API waits for the user and returns the number of the button that was clicked.
        /// </summary>
        public int MessageBox(string Text, int DefaultBtn = 1, string Btn1Caption = "Ok", string Btn2Caption = "", string Btn3Caption = "")
        {
            Console.WriteLine("message: " + Text);
            return 1;
        }

        /// <summary>
        /// Any type other than these two gives a FormCreationParams instead of the requested
        /// object.
        /// </summary>
        public object CreateObject(BoCreatableObjectType Object) =>
            Object == BoCreatableObjectType.cot_ChooseFromListCreationParams ? new ChooseFromListCreationParams()
            : Object == BoCreatableObjectType.cot_MenuCreationParams ? new MenuCreationParams() : (object)new FormCreationParams();

        // Loads the forms of a batch XML; each becomes the active form and gets FORM_LOAD.
        public void LoadBatchActions(ref string XmlStr)
        {
            // Every form element opens a new form, whatever action it sits under, and the rest of
            // the XML is ignored; the UI API also applies update actions to forms already open.
            foreach (var fx in XDocument.Parse(XmlStr).Descendants("form").ToList()) OpenForm(Form.FromXml(this, fx, null));
        }

        internal string NewUid(string uid)
        {
            if (string.IsNullOrEmpty(uid)) uid = "F_" + (formCount + 1);
            string u = uid;
            for (int n = 2; forms.Any(f => f.UniqueID == u); n++) u = uid + "_" + n;
            return u;
        }

        internal Form OpenForm(Form f, string key = null)
        {
            if (forms.Any(x => x.UniqueID == f.UniqueID)) throw new Exception("Form - Already exists: " + f.UniqueID);
            f.Opened = ++formCount;
            forms.Add(f);
            if (!Pair(b => ItemEv(f, BoEventTypes.et_FORM_LOAD, b), () => Activate(f))) { forms.Remove(f); return null; }
            if (key != null) Pair(b => DataEv(f, BoEventTypes.et_FORM_DATA_LOAD, b, key), () => f.LoadRecord(key));
            return f;
        }

        internal void Activate(Form f) { forms.Remove(f); forms.Add(f); }

        internal Form Active => forms.LastOrDefault() ?? throw new Exception("No active form");

        internal void CloseForm(Form f)
        {
            if (!forms.Contains(f)) return;
            Pair(b => ItemEv(f, BoEventTypes.et_FORM_UNLOAD, b), () => forms.RemoveAll(x => x == f || x.Parent == f));
        }

        internal bool Raise(object ev) => UIEvent == null || UIEvent(ev);

        // Raises the before event, runs the action unless refused, then raises the after event.
        internal bool Pair(Func<bool, object> ev, Action action = null)
        {
            if (!Raise(ev(true))) return false;
            action?.Invoke();
            Raise(ev(false));
            return true;
        }

        internal static T ItemEv<T>(T e, Form f, BoEventTypes t, bool before, string item = "", string col = "", int row = -1) where T : ItemEvent
        {
            e.FormUID = f.UniqueID; e.FormTypeEx = f.TypeEx; e.FormMode = (int)f.Mode; e.EventType = t; e.BeforeAction = before;
            e.ActionSuccess = !before; e.ItemUID = item; e.ColUID = col ?? ""; e.Row = row;
            return e;
        }

        internal static ItemEvent ItemEv(Form f, BoEventTypes t, bool before, string item = "", string col = "", int row = -1) =>
            ItemEv(new ItemEvent(), f, t, before, item, col, row);

        internal static BusinessObjectInfo DataEv(Form f, BoEventTypes t, bool before, string key = "") => new BusinessObjectInfo
        {
            FormUID = f.UniqueID, FormTypeEx = f.TypeEx, Type = f.ObjectType, EventType = t, BeforeAction = before, ActionSuccess = !before, ObjectKey = key
        };

        internal void Status(string text, BoStatusBarMessageType type)
        {
            Console.WriteLine("status: " + text);
            StatusBarEvent?.Invoke(text, type);
        }

        internal bool Progress(BoProgressBarEventTypes t, bool before) => ProgressBarEvent?.Invoke(t, before) ?? true;

        internal void ChangeLanguage(BoLanguages l) { Language = l; AppEvent?.Invoke(BoAppEventTypes.aet_LanguageChanged); }
    }

    public class FormCreationParams
    {
        public string UniqueID { get; set; }
        public string FormType { get; set; }
        public string XmlData { get; set; }
        public string ObjectType { get; set; }
    }

    public class Forms
    {
        readonly Application app;
        internal Forms(Application a) { app = a; }
        public int Count => app.forms.Count;
        public Form ActiveForm => app.Active;

        public Form Item(object Index) => Index is int i ? app.forms[i]
            : app.forms.FirstOrDefault(f => f.UniqueID == Index.ToString()) ?? throw new Exception("Form - Invalid Form: " + Index);

        // The count-th open form of the type, counting from 1.
        public Form GetForm(string Type, int Count)
        {
            var l = app.forms.Where(f => f.TypeEx == Type).OrderBy(f => f.Opened).ToList();
            return Count >= 1 && Count <= l.Count ? l[Count - 1] : throw new Exception($"Form - Not found: {Type} {Count}");
        }

        public Form AddEx(FormCreationParams p)
        {
            var x = XDocument.Parse(p.XmlData).Descendants("form").First();
            var f = Form.FromXml(app, x, app.NewUid(p.UniqueID ?? x.Attribute("uid")?.Value));
            if (!string.IsNullOrEmpty(p.FormType)) f.TypeEx = p.FormType;
            return app.OpenForm(f);
        }
    }

    public class MenuCreationParams
    {
        public string UniqueID { get; set; }
        public string String { get; set; }
        public BoMenuType Type { get; set; }
        public int Position { get; set; } = -1;
        public string Image { get; set; } = "";
        public bool Enabled { get; set; } = true;
        public bool Checked { get; set; }
    }

    public class Menus
    {
        readonly Application app;
        internal readonly List<MenuItem> list = new List<MenuItem>();
        Dictionary<string, MenuItem> all => app.menuMap;
        internal Menus(Application a) { app = a; }
        public int Count => list.Count;

        public MenuItem Add(string UniqueID, string String, BoMenuType Type, int Position = -1) =>
            AddEx(new MenuCreationParams { UniqueID = UniqueID, String = String, Type = Type, Position = Position });

        public MenuItem AddEx(MenuCreationParams p)
        {
            if (all.ContainsKey(p.UniqueID)) throw new Exception("Menu - Already exists: " + p.UniqueID);
            var m = new MenuItem(app) { UID = p.UniqueID, String = p.String, Type = p.Type, Image = p.Image, Enabled = p.Enabled, Checked = p.Checked };
            if (p.Position < 0 || p.Position >= list.Count) list.Add(m); else list.Insert(p.Position, m);
            all[m.UID] = m;
            return m;
        }

        public bool Exists(string UniqueID) => all.ContainsKey(UniqueID);

        public MenuItem Item(object Index) => Index is int i ? list[i]
            : all.TryGetValue(Index.ToString(), out var m) ? m : throw new Exception("Menu - Not found: " + Index);
    }

    public class MenuItem
    {
        internal MenuItem(Application a) { SubMenus = new Menus(a); }
        public string UID { get; internal set; }
        public string String { get; set; }
        public BoMenuType Type { get; internal set; }
        public string Image { get; set; }
        public bool Enabled { get; set; }
        public bool Checked { get; set; }
        public Menus SubMenus { get; }
    }

    public class StatusBar
    {
        readonly Application app;
        internal StatusBar(Application a) { app = a; }

        /// <summary>
        /// Seconds is ignored here, so every message is handled the same way; the UI API uses it to
        /// decide how long the text stays visible.
        /// </summary>
        public void SetText(string Text, BoMessageTime Seconds = BoMessageTime.bmt_Short, BoStatusBarMessageType Type = BoStatusBarMessageType.smt_Error) =>
            app.Status(Text, Type);

        /// <summary>
        /// Stopable is ignored, so the bar this returns can't be stopped from the client as the UI
        /// API allows.
        /// </summary>
        public ProgressBar CreateProgressBar(string Text, int Maximum, bool Stopable)
        {
            app.Progress(BoProgressBarEventTypes.pbet_ProgressBarCreated, true);
            var p = new ProgressBar(app) { Text = Text, Maximum = Maximum };
            app.Progress(BoProgressBarEventTypes.pbet_ProgressBarCreated, false);
            return p;
        }
    }

    // A progress bar; its value may go past the maximum, as the add-on counts past it.
    public class ProgressBar
    {
        readonly Application app;
        internal ProgressBar(Application a) { app = a; }
        public string Text { get; set; }
        public int Maximum { get; set; }
        public int Value { get; set; }

        public void Stop()
        {
            app.Progress(BoProgressBarEventTypes.pbet_ProgressBarStopped, true);
            app.Progress(BoProgressBarEventTypes.pbet_ProgressBarStopped, false);
            app.Progress(BoProgressBarEventTypes.pbet_ProgressBarReleased, false);
        }
    }
}
