using System.Xml.Linq;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Interface for <see cref="IWireTagReceiver"/> which index into the ports of a <see cref="IWireTagTransmitter"/>
    /// when receiving a signal.
    /// </summary>
    public interface IWireTagReceiver : IReceiverObject, IWireTag
    {
        /// <summary>
        /// Gets or sets the <see cref="IVenueElementKey"/> of the <see cref="IWireTagTransmitter"/> that serves as the
        /// parent of this <see cref="IWireTagReceiver"/>.
        /// </summary>
        IVenueElementKey TransmitterKey { get; set; }

        /// <summary>
        /// Method used to index into the correct port that this receiver was configured
        /// to use as its portIndex to grab data off.
        /// </summary>
        /// <param name="outputNumber">The port the receiver wants.</param>
        /// <param name="elem">Actual signal data to be sent to the receiver.</param>
        void SendSignalToReceiver(int outputNumber, XElement elem);

        /// <summary>
        /// Sets the default number of outputs.
        /// </summary>
        /// <param name="numOutputs">The number of outputs to set.</param>
        void SetNumOutputs(int numOutputs);
    }
}
