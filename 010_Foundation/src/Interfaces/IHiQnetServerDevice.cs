/*
 * Describes a HiQnet server node built from many capability interfaces. It adds the time of the
 * last event download, flags for time updates, venue functions and logic rules, and the log
 * purging period. It also adds calls to bump preset sync, update the pending media engine
 * assignment and handle going offline.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IHiQnetServerDevice : ISoundwebLondonNode, IHaveControlPorts, IHaveDeviceXMLFiles,
        ISendParameterQueue, INeedInitialConfiguration, ICannotBePastedOnNewSurface, IConfigurableNode, IWirableNode,
        IHaveSampleRate, ICanHostHiQnetLinks, IHaveConfigurationMarker
    {
        System.DateTime LastEventDownloadedOn
        {
            get;
            set;
        }

        bool UpdateTime
        {
            get;
            set;
        }

        void BumpUpServerPresetsSync();

        void UpdatePendingMediaEngineAssignment();

        bool PerformVenueFunctions
        {
            get;
            set;
        }

        bool CanRunLogicRules
        {
            get;
            set;
        }

        /// <summary>
        /// HiQnet Log Purging Period
        /// </summary>
        EventLogPurgingPeriod LogPurgingPeriod
        {
            get;
            set;
        }

        void OnOffline();
    }
}
