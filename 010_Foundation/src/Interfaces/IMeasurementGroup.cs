/*
 * Named, disposable measurement group of a SAPI_GROUP_TYPE with separate magnitude and phase
 * smoothing settings. It exposes its channels as an IEnumerable with add, remove, clear and
 * by-name methods.
 */
using System;
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IMeasurementGroup : IDisposable
    {
        string Name { get; set; }
        SAPI_GROUP_TYPE GroupType { get; set; }
        SAPI_SMOOTH SelectedMagSmooth { get; set; }
        SAPI_SMOOTH SelectedPhaseSmooth { get; set; }
        IEnumerable<IMeasurementParam> Channels { get; }

        /// <summary>
        /// Each change method returns a bool, while FindChannelByName returns an IMeasurementParam.
        /// </summary>
        bool AddChannel(IMeasurementParam newChannel);
        bool RemoveChannel(IMeasurementParam channelToBeRemoved);
        bool ClearAllChannels();
        bool RemoveChannelByName(string name);
        IMeasurementParam FindChannelByName(string name);
    }
}
