/*
 * Holds event-log preferences. These cover email notification switches with separate Type,
 * Priority and Category filters, SMTP connection settings, growth type and maximum size,
 * diagnostics level, delayed-update timing and warning options. Copy fills an instance from
 * another ILogPrefs, so two implementations can exchange settings through the interface alone.
 * CopyFrom fills it from event-log messaging-system options instead.
 */
using System;

namespace Foundation.Interfaces
{
    public interface ILogPrefs
    {
        void Copy(ILogPrefs pref);

        void CopyFrom(IEventLogMessagingSystemOptions options);

        bool Disable { get; set; }

        /// <summary>
        /// Whether logs from RALRAREX devices are also captured.
        /// </summary>
        bool CaptureRALRAREXLogs { get; set; }

        bool SendEmail { get; set; }

        bool SendEmailFromThisComputer { get; set; }

        string SMTPserver { get; set; }

        string EmailAddress { get; set; }

        string EmailSubject { get; set; }

        string EmailFrom { get; set; }

        bool EmailSendTypeError { get; set; }

        bool EmailSendTypeWarning { get; set; }

        bool EmailSendTypeInfo { get; set; }

        bool EmailSendPriorityHigh { get; set; }

        bool EmailSendPriorityMedium { get; set; }

        bool EmailSendPriorityLow { get; set; }

        bool EmailSendCategoryDevice { get; set; }

        bool EmailSendCategoryProtocol { get; set; }

        bool EmailSendCategoryApplication { get; set; }

        bool EmailSendCategoryContrioServer { get; set; }

        bool UseAdvancedOptions { get; set; }

        /// <summary>
        /// UInt16 limits ServerPort to values from 0 to 65535.
        /// </summary>
        UInt16 ServerPort { get; set; }
        
        string UserName { get; set; }
        
        string Password { get; set; }
        
        bool Ssl { get; set; }

        bool SendIM { get; set; }

        eLogGrowthType GrowthType { get; set; }

        /// <summary>
        /// MaxSize is unsigned, so it cannot hold a negative value.
        /// </summary>
        UInt64 MaxSize { get; set; }

        bool CopyToSystemLog { get; set; }

        /// <summary>
        /// DiagnosticsLevel is a plain int, and the interface sets no range on it.
        /// </summary>
        int DiagnosticsLevel { get; set; }

        bool DelayedUpdate { get; set; }

        bool FireNewLogEvent { get; set; }

        /// <summary>
        /// DelayTime is an int that sits beside the DelayedUpdate flag, and no unit is stated for
        /// it here.
        /// </summary>
        int DelayTime { get; set; }

        WarningOptions WarningPrefs { get; set; }
    }
}
