/*
 * Disposable view model that is initialized with measurement info, mode flags and a channel flag.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IChannelTraceInfoViewModel : IDisposable
    {
        void Initialize(IMeasurementInfo channelInfo, bool isInTransferMode, bool isInRTAMode, bool isChannel);
    }
}
