namespace EventLog
{
    /// <summary>
    /// Type of a log entry. Callers spell the types in several ways; each spelling is one value.
    /// The names of Foundation's LogType are all here, as LogEvents maps them by name.
    /// </summary>
    public enum logType
    {
        Error = 0,
        ERROR = Error, error = Error, err = Error, eError = Error, E = Error, Fail = Error, DevFail = Error,
        fatal = Error, Exception = Error, ExceptionError = Error, Shell_Error = Error, USER_ERROR = Error,
        PROPAGATED = Error, ser = Error,
        Warning = 1,
        WARNING = Warning, WARN = Warning, warning = Warning, Alert = Warning, discrepancy = Warning,
        Problem_Report = Warning,
        Info = 2,
        Information = Info, INFORMATION = Info, eInfo = Info, Message = Info, SimpleText = Info, Log = Info,
        NORMAL = Info, Report = Info, Console = Info, File = Info, Flow = Info, Monitoring = Info,
        EventLog = Info, Application_Event = Info, VenExec = Info, VALRIBEX = Info,
        MessageQueueTimeManager = Info, ModalDialog = Info, acc = Info,
        Success = 3,
        success = Success,
        Debug = 4,
        DEBUG = Debug,
        Undefined = 5,
        ArchiveMaker = 255,
    }

    /// <summary>
    /// Category of a log entry. Callers spell the categories in several ways; each spelling is one
    /// value. As in Foundation's LogCategory, Device is another name for Application.
    /// </summary>
    public enum logCategory
    {
        FromDevice = 0,
        Protocol = 1,
        Communication = Protocol, Network = Protocol,
        Application = 2,
        Device = Application, eDevice = Application, Software = Application, software = Application,
        platform = Application, Managed = Application, Foundation = Application,
        TeltaNexToolbox = Application, Designer = Application, UserInterface = Application,
        USER_APPLICATION = Application, Memory = Application, Monitor = Application,
        technical = Application, Internal = Application,
        Server = 3,
        System = 4,
        SYSTEM = System,
        General = 5,
        CategoryGeneral = General, None = General, general = General,
        Common = 6,
        User = 7,
        Operator = User, User_Action_Required = User,
        Service = 8,
        Venue = 9,
        Venue_General = Venue, VenueModel = Venue, VenueTree = Venue, venueNode = Venue, ASSIGNMENT = Venue,
        Config = 10,
        CONFIG = Config,
        Error = 11,
        Exception = Error, EXCEPTION = Error, RUNTIME_ERROR = Error, FunctionalError = Error,
        Validation = Error, EventCodeUnexpectedEvent = Error,
        Warning = 12,
        WARNING = Warning, W = Warning,
        Storage = 13,
        STORAGE = Storage, filesystem = Storage, load = Storage, HST_PERSISTENT = Storage,
        Security = 14,
        Debug = 15,
        DEBUG = Debug,
    }

    /// <summary>
    /// Priority of a log entry. Callers spell the priorities in several ways; each spelling is one
    /// value.
    /// </summary>
    public enum logPriority
    {
        High = 0,
        HIGH = High, high = High, H = High, ERROR = High, anerror = High,
        Medium = 1,
        MEDIUM = Medium, MED = Medium, medium = Medium, Normal = Medium, NORMAL = Medium,
        Low = 2,
        LOW = Low, low = Low, LOPRI = Low, Information = Low, informative = Low, log = Low, Debug = Low,
        Critical = 3,
        critical = Critical, embedglueLogPrioityCritical = Critical, HardwareFailure = Critical,
    }
}
