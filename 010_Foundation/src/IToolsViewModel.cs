/*
 * Opens tool windows: event log, logic rules, scheduler, venue recalls and firmware update.
 * CanShowEventLog reports whether the event log may open, and firmware update has a variant that
 * takes an extra message.
 */
using Foundation.Interfaces;

namespace Foundation
{
    public interface IToolsViewModel : IApplicationDependency, IStartupDependency
    {
        bool CanShowEventLog { get; }
        void ShowEventLog();
        void ShowLogicRules();
        void ShowScheduler();
        void ShowVenueRecalls();
        void ShowFirmwareUpdate();
        void ShowFirmwareUpdateWithMessage(string additionalMessage);
    }
}
