using Foundation.Events;
using System.Xml.Linq;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Audio virtual device with compile events and a configuration held as XML.
    /// </summary>
    public interface IAudioVirtualDevice : ISoundwebLondonVirtualDevice, IWirableVirtualDevice
    {
        /// <summary>
        /// Compile lifecycle in order: starting, started, finished.
        /// </summary>
        event OnCompileStarting CompileStarting;
        event OnCompileStarted CompileStarted;
        event OnCompileFinished CompileFinished;

        XElement ConfigXML { get; }
        void ConfigHasChanged();

        void SubscribeForDeserializationCallback(IDeserializationCoordinator coordinator);
        void ReSendNamesToAC2();
        /// <summary>
        /// With parseOnly set, only parsed data is reset.
        /// </summary>
        void ResetCompiledData(bool parseOnly);

        /// <summary>
        /// Places a lock on configuration. Only to be used sparingly!
        /// </summary>
        /// <returns> Objject to lock against </returns>
        object SharedLock();
    }
}
