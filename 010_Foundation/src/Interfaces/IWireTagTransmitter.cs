namespace Foundation.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// Transmitter approach towards "Utility Blocks" (aka, WireTags)
    /// </summary>
    /// <remarks>
    /// A wire-tag transmitter is essentially a control-port transmitter that has the ability to update
    /// its number of input-pins.
    /// </remarks>
    public interface IWireTagTransmitter : IWireTag
    {
        /// <summary>
        /// A list of receivers that this transmitter can address.
        /// </summary>
        HashSet<IVenueElementKey> ReceiverKeys { get; }

        /// <summary>
        /// The receiver set is a HashSet, so adding a key that is already present leaves the set
        /// unchanged.
        /// </summary>
        void AddReceiver(IVenueElementKey receiver);
        void RemoveReceiver(IVenueElementKey receiver);
        /// <summary>
        /// Changing the input count changes the pins other wires can dock to on this transmitter.
        /// </summary>
        void SetNumInputs(int numInputs);

        List<IWireTagReceiver> GetAllReceivers();
    }
}
