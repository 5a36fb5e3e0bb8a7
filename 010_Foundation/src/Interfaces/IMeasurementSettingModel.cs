/*
 * Measurement settings: a current and a stored IPEndPoint, stored traces, the selected platform,
 * auto-scan and connection-closed flags, and Coh options including a CoherenceBlanking integer.
 */
using System.Collections.Generic;
using System.Net;

namespace Foundation.Interfaces
{
    public interface IMeasurementSettingModel
    {
        /// <summary>
        /// StoredAppEndPoint and AppEndPoint are separate properties, so a stored endpoint can
        /// differ from the current one.
        /// </summary>
        IPEndPoint StoredAppEndPoint { get; set; }
        List<ITrace> StoredTraces { get; set; }
        IPEndPoint AppEndPoint { get; set; }
        MeasurementPlatform PlatformSelected { get; set; }
        bool AutoScanSmartApp { get; set; }
        bool IsConnectionClosed { get; set; }
        bool IsCohEnabled { get; set; }
        /// <summary>
        /// IsCohBlankingEnabled is a flag, and the blanking amount is kept separately as the int
        /// CoherenceBlanking.
        /// </summary>
        bool IsCohBlankingEnabled { get; set; }
        int CoherenceBlanking { get; set; }
    }
}
