// Stand-in for the B1WizardBase framework: connects to the client and the company, finds the
// add-on's B1Form/B1Item/B1Menu classes and routes the client's events to their [B1Listener] methods.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SAPbouiCOM;

namespace B1WizardBase
{
    public static class B1Connections
    {
        public enum ConnectionType { cnUI, cnDSN, cnDI }
        public static SAPbouiCOM.Application theAppl;
        public static SAPbobsCOM.Company diCompany;
        public static string connStr = "Data Source=company.db";

        public static int Init(string connStr, string cookie, ConnectionType type)
        {
            diCompany = new SAPbobsCOM.Company();
            int r = diCompany.ConnectTo(connStr);
            if (r != 0) return r;
            theAppl = new SAPbouiCOM.Application();
            return 0;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class B1ListenerAttribute : Attribute
    {
        public BoEventTypes EventType { get; }
        public bool Before { get; }
        public B1ListenerAttribute(BoEventTypes eventType, bool before) { EventType = eventType; Before = before; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class FormAttribute : Attribute
    {
        public string FormType { get; }
        public string FileName { get; }
        public FormAttribute(string formType, string fileName = "") { FormType = formType; FileName = fileName; }
    }

    public abstract class B1Event { }

    public abstract class B1Form : B1Event { public string FormType { get; set; } }

    public abstract class B1Item : B1Event
    {
        public string FormType { get; set; }
        public string ItemUID { get; set; }
    }

    public abstract class B1Menu : B1Event { public string MenuUID { get; set; } }

    public abstract class B1XmlFormMenu : B1Menu
    {
        string file;
        public void LoadXml(string fileName) => file = fileName;

        // Loads the remembered form XML as a new form (a fresh UID when one is already open) and makes it active.
        public void LoadForm()
        {
            var path = Path.Combine(System.Windows.Forms.Application.StartupPath, file.Replace('\\', Path.DirectorySeparatorChar));
            var p = new FormCreationParams { XmlData = File.ReadAllText(path) };
            B1Connections.theAppl.Forms.AddEx(p);
        }
    }

    public class B1Db
    {
        /// <summary>
        /// The body is empty in this stub, so nothing is created, unlike the framework's B1Db.Add,
        /// which creates the declared user tables and fields in the company.
        /// </summary>
        public virtual void Add(SAPbobsCOM.Company company) { }
    }

    public class B1AddOn
    {
        class Listener { public B1Event Target; public MethodInfo Method; public B1ListenerAttribute Attr; }
        readonly List<Listener> listeners = new List<Listener>();

        public B1AddOn()
        {
            foreach (var t in Types(typeof(B1Form)).Concat(Types(typeof(B1Item))).Concat(Types(typeof(B1Menu)))) Register(t);
            var app = B1Connections.theAppl;
            app.UIEvent += Dispatch;
            app.AppEvent += e =>
            {
                if (e == BoAppEventTypes.aet_ShutDown) OnShutDown();
                else if (e == BoAppEventTypes.aet_CompanyChanged) OnCompanyChanged();
                else if (e == BoAppEventTypes.aet_LanguageChanged) OnLanguageChanged(app.Language);
            };
            app.StatusBarEvent += (text, type) =>
            {
                if (type == BoStatusBarMessageType.smt_Error) OnStatusBarErrorMessage(text);
                else if (type == BoStatusBarMessageType.smt_Success) OnStatusBarSuccessMessage(text);
                else if (type == BoStatusBarMessageType.smt_Warning) OnStatusBarWarningMessage(text);
                else OnStatusBarNoTypedMessage(text);
            };
            app.ProgressBarEvent += (type, before) =>
                type == BoProgressBarEventTypes.pbet_ProgressBarCreated ? (before ? OnBeforeProgressBarCreated() : OnAfterProgressBarCreated())
                : type == BoProgressBarEventTypes.pbet_ProgressBarStopped ? (before ? OnBeforeProgressBarStopped(true) : OnAfterProgressBarStopped(true))
                : OnProgressBarReleased();
            app.Start();
        }

        static IEnumerable<Type> Types(Type baseType) =>
            (Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly()).GetTypes()
                .Where(t => baseType.IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);

        void Register(Type t)
        {
            var target = (B1Event)Activator.CreateInstance(t);
            foreach (var m in t.GetMethods())
                foreach (B1ListenerAttribute a in m.GetCustomAttributes(typeof(B1ListenerAttribute), true))
                    listeners.Add(new Listener { Target = target, Method = m, Attr = a });
        }

        // Sets up the menu listeners again, with new B1Menu instances.
        public void InitializeMenus()
        {
            listeners.RemoveAll(l => l.Target is B1Menu);
            foreach (var t in Types(typeof(B1Menu))) Register(t);
        }

        bool Dispatch(object ev)
        {
            BoEventTypes type; bool before; string form = null, item = null, menu = null;
            switch (ev)
            {
                case ItemEvent e: type = e.EventType; before = e.BeforeAction; form = e.FormTypeEx; item = e.ItemUID; break;
                case BusinessObjectInfo b: type = b.EventType; before = b.BeforeAction; form = b.FormTypeEx; break;
                case ContextMenuInfo c: type = c.EventType; before = c.BeforeAction; form = B1Connections.theAppl.Forms.Item(c.FormUID).TypeEx; item = c.ItemUID; break;
                case MenuEvent m: type = BoEventTypes.et_MENU_CLICK; before = m.BeforeAction; menu = m.MenuUID; break;
                default: return true;
            }
            foreach (var l in listeners.Where(l => l.Attr.EventType == type && l.Attr.Before == before).ToList())
            {
                bool match = l.Target is B1Menu mn ? mn.MenuUID == menu
                    : l.Target is B1Item it ? form != null && it.FormType == form && it.ItemUID == item
                    : form != null && ((B1Form)l.Target).FormType == form;
                if (!match || !l.Method.GetParameters()[0].ParameterType.IsInstanceOfType(ev)) continue;
                object r;
                try { r = l.Method.Invoke(l.Target, new[] { ev }); }
                catch (TargetInvocationException x) { Console.WriteLine("error: " + x.InnerException?.Message); continue; }
                if (before && r is bool ok && !ok) return false;
            }
            return true;
        }

        public virtual void OnShutDown() { }
        public virtual void OnCompanyChanged() { }
        public virtual void OnLanguageChanged(BoLanguages language) { }
        public virtual void OnStatusBarErrorMessage(string txt) { }
        public virtual void OnStatusBarSuccessMessage(string txt) { }
        public virtual void OnStatusBarWarningMessage(string txt) { }
        public virtual void OnStatusBarNoTypedMessage(string txt) { }
        public virtual bool OnBeforeProgressBarCreated() => true;
        public virtual bool OnAfterProgressBarCreated() => true;
        public virtual bool OnBeforeProgressBarStopped(bool success) => true;
        public virtual bool OnAfterProgressBarStopped(bool success) => true;
        public virtual bool OnProgressBarReleased() => true;
    }
}
