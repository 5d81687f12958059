// Stand-in for the UI API's enumerations: the members the add-on uses, with the client's numbers.
namespace SAPbouiCOM
{
    /// <summary>
    /// Only some of the UI API's members are declared; the real enumeration also has members such
    /// as et_DOUBLE_CLICK and et_FORM_ACTIVATE, and a number cast to this type that is not listed
    /// here has no name.
    /// </summary>
    public enum BoEventTypes
    {
        et_ITEM_PRESSED = 1, et_KEY_DOWN = 2, et_GOT_FOCUS = 3, et_LOST_FOCUS = 4, et_COMBO_SELECT = 5, et_CLICK = 6,
        et_VALIDATE = 10, et_FORM_LOAD = 16, et_FORM_UNLOAD = 17, et_FORM_CLOSE = 20, et_CHOOSE_FROM_LIST = 27,
        et_RIGHT_CLICK = 28, et_MENU_CLICK = 32, et_FORM_DATA_ADD = 33, et_FORM_DATA_UPDATE = 34,
        et_FORM_DATA_DELETE = 35, et_FORM_DATA_LOAD = 36
    }
    public enum BoFormMode { fm_FIND_MODE = 0, fm_OK_MODE = 1, fm_UPDATE_MODE = 2, fm_ADD_MODE = 3 }
    public enum BoFormItemTypes
    {
        it_BUTTON = 4, it_STATIC = 8, it_EDIT = 16, it_FOLDER = 99, it_RECTANGLE = 100, it_COMBO_BOX = 113,
        it_LINKED_BUTTON = 116, it_EXTEDIT = 118, it_CHECK_BOX = 121, it_OPTION_BUTTON = 122, it_MATRIX = 127
    }
    public enum BoDataType { dt_SHORT_NUMBER = 1, dt_LONG_NUMBER = 2, dt_DATE = 4, dt_QUANTITY = 8, dt_SHORT_TEXT = 9, dt_LONG_TEXT = 10 }
    public enum BoFieldsType
    {
        ft_NotDefined = 0, ft_AlphaNumeric = 1, ft_Integer = 2, ft_Text = 3, ft_Date = 4, ft_Float = 5,
        ft_ShortNumber = 6, ft_Quantity = 7, ft_Price = 8, ft_Rate = 9, ft_Measure = 10, ft_Sum = 11, ft_Percent = 12
    }
    public enum BoMessageTime { bmt_Short = 0, bmt_Medium = 1, bmt_Long = 2 }
    public enum BoStatusBarMessageType { smt_None = 0, smt_Warning = 1, smt_Error = 2, smt_Success = 3 }
    public enum BoMenuType { mt_STRING = 1, mt_POPUP = 2, mt_SEPERATOR = 3 }
    public enum BoConditionOperation
    {
        co_NONE = 0, co_EQUAL = 1, co_GRATER_THAN = 2, co_LESS_THAN = 3, co_GRATER_EQUAL = 4, co_LESS_EQUAL = 5,
        co_NOT_EQUAL = 6, co_CONTAIN = 7, co_NOT_CONTAIN = 8, co_START = 9, co_END = 10, co_BETWEEN = 11,
        co_NOT_BETWEEN = 12, co_IS_NULL = 13, co_NOT_NULL = 14
    }
    public enum BoConditionRelationship { cr_NONE = 0, cr_AND = 1, cr_OR = 2 }
    public enum BoCreatableObjectType { cot_FormCreationParams = 4, cot_MenuCreationParams = 22, cot_ChooseFromListCreationParams = 23 }
    public enum BoSearchKey { psk_Index = 0, psk_ByValue = 1, psk_ByDescription = 2 }
    public enum BoAutoManagedAttr { ama_Visible = 1, ama_Editable = 2 }
    public enum BoModeVisualBehavior { mvb_False = 0, mvb_True = 1, mvb_Default = 2 }
    public enum BoMatrixSelect { ms_None = 0, ms_Single = 1, ms_Auto = 2 }
    public enum BoAppEventTypes { aet_ShutDown = 1, aet_CompanyChanged = 2, aet_LanguageChanged = 3 }
    public enum BoProgressBarEventTypes { pbet_ProgressBarCreated = 0, pbet_ProgressBarStopped = 1, pbet_ProgressBarReleased = 2 }
    public enum BoLanguages
    {
        ln_English = 3, ln_German = 9, ln_French = 22, ln_Spanish = 23, ln_Spanish_La = 25, ln_Portuguese = 19,
        ln_Portuguese_Br = 29
    }
}
