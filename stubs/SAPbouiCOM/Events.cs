// Stand-in for the UI API's event objects handed to the add-on's listeners.
namespace SAPbouiCOM
{
    /// <summary>
    /// The UI API hands out these events as COM interfaces; here each is a plain class with
    /// internal setters, so the add-on can read the values but only the stub sets them.
    /// </summary>
    public class ItemEvent
    {
        public string FormUID { get; internal set; }
        public string FormTypeEx { get; internal set; }
        public int FormType => int.TryParse(FormTypeEx, out var t) ? t : 0;
        public int FormMode { get; internal set; }
        public string ItemUID { get; internal set; } = "";
        public string ColUID { get; internal set; } = "";
        public int Row { get; internal set; } = -1;
        public BoEventTypes EventType { get; internal set; }
        public bool BeforeAction { get; internal set; }
        public bool ActionSuccess { get; internal set; }
        public bool InnerEvent { get; internal set; }
        public bool ItemChanged { get; internal set; }
        public int CharPressed { get; internal set; }
    }

    public interface IChooseFromListEvent
    {
        string ChooseFromListUID { get; }
        DataTable SelectedObjects { get; }
    }

    public class ChooseFromListEvent : ItemEvent, IChooseFromListEvent
    {
        public string ChooseFromListUID { get; internal set; }
        public DataTable SelectedObjects { get; internal set; }
    }

    public class MenuEvent
    {
        public string MenuUID { get; internal set; }
        public bool BeforeAction { get; internal set; }
        public bool InnerEvent { get; internal set; }
    }

    public class BusinessObjectInfo
    {
        public string FormUID { get; internal set; }
        public string FormTypeEx { get; internal set; }
        public string Type { get; internal set; }
        public string ObjectKey { get; internal set; }
        public BoEventTypes EventType { get; internal set; }
        public bool BeforeAction { get; internal set; }
        public bool ActionSuccess { get; internal set; }
    }

    public class ContextMenuInfo
    {
        public string FormUID { get; internal set; }
        public string ItemUID { get; internal set; }
        public string ColUID { get; internal set; } = "";
        public int Row { get; internal set; } = -1;
        public BoEventTypes EventType { get; internal set; }
        public bool BeforeAction { get; internal set; }
        public bool ActionSuccess { get; internal set; }
    }
}
