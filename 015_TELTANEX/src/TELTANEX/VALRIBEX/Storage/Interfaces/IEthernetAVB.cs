using System.Collections.Generic;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
    /// <summary>
    /// The AVB (Ethernet audio/video bridging) side of a device: its talker and listener streams
    /// and the key of the node it belongs to.
    /// </summary>
    public interface IEthernetAVB
    {
        IVenueElementKey NodeKey { get; }
        List<IAVBStream> TalkerStreams { get; }
        List<IAVBListenerStream> ListenerStreams { get; }
        List<IAVBListenerStream> ConfiguredListenerStreams { get; }
    }

    /// <summary>
    /// An AVB interface whose listener streams carry the media clock (sync stream node): every
    /// listener counts, configured or not.
    /// </summary>
    public interface ICrownEthernetAVB : IEthernetAVB
    {
    }

    /// <summary>
    /// An AVB interface whose talker streams come from named processing-object outputs.
    /// </summary>
    public interface ISoundwebAVB : IEthernetAVB
    {
        string GetAVBOutputPOName(string streamIDWithType);
    }

    /// <summary>
    /// A stream of a device's AVB interface, known by its id with type; configured once it is set
    /// up on the device.
    /// </summary>
    public interface IAVBStream
    {
        string StreamIDWithType { get; }
        bool IsConfigured { get; }
    }

    /// <summary>
    /// A listener (receive) stream: the outputs it maps to ("0" is unmapped), whether it syncs to
    /// the media clock (MediaClockSyncSV value 1) and its stream mode. It follows the property
    /// changes of the talker it listens to.
    /// </summary>
    public interface IAVBListenerStream : IAVBStream
    {
        IEnumerable<string> Outputs { get; }
        StateVariable MediaClockSyncSV { get; }
        AvbStreamMode StreamMode { get; }
        void ResubscribeToTalkerPropertyChange(IAVBTalkerStream talker);
        void UnsubscribeFromTalkerPropertyChange(IAVBTalkerStream talker);
        /// <summary>
        /// Unmaps the slot: its output becomes "0".
        /// </summary>
        void ClearRoute(int slot);
    }
}
