/*
 * Holds the event log settings as plain auto-properties, with a few defaults set in the
 * constructor. Copy takes every setting from another ILogPrefs, while CopyFrom takes only the
 * messaging group, and only when the options object also implements ILogPrefs. Both go through
 * CopyMessaging, so the e-mail, SMTP and IM fields are copied in one place.
 */
using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// The event log preferences the user sets in the options and that are saved with the
    /// program's preferences.
    /// </summary>
    [Serializable]
    public class LogPrefs : ILogPrefs
    {
        /// <summary>
        /// Only the port, growth type, size and four e-mail strings get defaults; the other bools
        /// start false, the ints 0, and UserName, Password and WarningPrefs null.
        /// </summary>
        public LogPrefs()
        {
            // 25 is the standard SMTP port, kept until the user sets another.
            ServerPort = 25;
            GrowthType = eLogGrowthType.ClearOld;
            // A count of records, as the Event Log page (100 to 3000, 2000 by default) and the log read it.
            MaxSize = 2000;
            // The chained assignment makes all four strings empty rather than null; UserName and
            // Password are not in the chain and stay null.
            SMTPserver = EmailAddress = EmailFrom = EmailSubject = string.Empty;
        }

        public bool Disable { get; set; }
        public bool CaptureRALRAREXLogs { get; set; }
        public bool SendEmail { get; set; }
        public bool SendEmailFromThisComputer { get; set; }
        public string SMTPserver { get; set; }
        public string EmailAddress { get; set; }
        public string EmailSubject { get; set; }
        public string EmailFrom { get; set; }
        public bool EmailSendTypeError { get; set; }
        public bool EmailSendTypeWarning { get; set; }
        public bool EmailSendTypeInfo { get; set; }
        public bool EmailSendPriorityHigh { get; set; }
        public bool EmailSendPriorityMedium { get; set; }
        public bool EmailSendPriorityLow { get; set; }
        public bool EmailSendCategoryDevice { get; set; }
        public bool EmailSendCategoryProtocol { get; set; }
        public bool EmailSendCategoryApplication { get; set; }
        public bool EmailSendCategoryContrioServer { get; set; }
        public bool UseAdvancedOptions { get; set; }
        /// <summary>
        /// UInt16 bounds the port to 0 through 65535.
        /// </summary>
        public UInt16 ServerPort { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool Ssl { get; set; }
        public bool SendIM { get; set; }
        public eLogGrowthType GrowthType { get; set; }
        public UInt64 MaxSize { get; set; }
        public bool CopyToSystemLog { get; set; }
        public int DiagnosticsLevel { get; set; }
        public bool DelayedUpdate { get; set; }
        public bool FireNewLogEvent { get; set; }
        public int DelayTime { get; set; }
        public WarningOptions WarningPrefs { get; set; }

        /// <summary>
        /// Copies every property: the log settings here, then the messaging ones. A null pref
        /// throws NullReferenceException. A new property must be added here or in CopyMessaging, or
        /// copies silently keep the old value.
        /// </summary>
        public void Copy(ILogPrefs pref)
        {
            Disable = pref.Disable;
            CaptureRALRAREXLogs = pref.CaptureRALRAREXLogs;
            GrowthType = pref.GrowthType;
            MaxSize = pref.MaxSize;
            CopyToSystemLog = pref.CopyToSystemLog;
            DiagnosticsLevel = pref.DiagnosticsLevel;
            DelayedUpdate = pref.DelayedUpdate;
            FireNewLogEvent = pref.FireNewLogEvent;
            DelayTime = pref.DelayTime;
            WarningPrefs = pref.WarningPrefs;
            CopyMessaging(pref);
        }

        /// <summary>
        /// Takes the e-mail and messaging settings of the options (those the options hold).
        /// </summary>
        public void CopyFrom(IEventLogMessagingSystemOptions options)
        {
            // The as-cast gives null when options is null or not an ILogPrefs; then nothing is
            // copied and no exception is thrown.
            var pref = options as ILogPrefs;
            if (pref != null)
                CopyMessaging(pref);
        }

        /// <summary>
        /// Shared by Copy and CopyFrom; it leaves the log size, diagnostics and delay settings
        /// alone.
        /// </summary>
        private void CopyMessaging(ILogPrefs pref)
        {
            SendEmail = pref.SendEmail;
            SendEmailFromThisComputer = pref.SendEmailFromThisComputer;
            SMTPserver = pref.SMTPserver;
            EmailAddress = pref.EmailAddress;
            EmailSubject = pref.EmailSubject;
            EmailFrom = pref.EmailFrom;
            EmailSendTypeError = pref.EmailSendTypeError;
            EmailSendTypeWarning = pref.EmailSendTypeWarning;
            EmailSendTypeInfo = pref.EmailSendTypeInfo;
            EmailSendPriorityHigh = pref.EmailSendPriorityHigh;
            EmailSendPriorityMedium = pref.EmailSendPriorityMedium;
            EmailSendPriorityLow = pref.EmailSendPriorityLow;
            EmailSendCategoryDevice = pref.EmailSendCategoryDevice;
            EmailSendCategoryProtocol = pref.EmailSendCategoryProtocol;
            EmailSendCategoryApplication = pref.EmailSendCategoryApplication;
            EmailSendCategoryContrioServer = pref.EmailSendCategoryContrioServer;
            UseAdvancedOptions = pref.UseAdvancedOptions;
            ServerPort = pref.ServerPort;
            UserName = pref.UserName;
            Password = pref.Password;
            Ssl = pref.Ssl;
            SendIM = pref.SendIM;
        }
    }
}
