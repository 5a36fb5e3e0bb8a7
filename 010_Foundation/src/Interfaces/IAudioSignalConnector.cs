using Foundation.Interfaces;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Audio connector that can give its signal type and create a signal meter.
    /// </summary>
    public interface IAudioSignalConnector : IConnector, ILinqXml
    {
        /// <summary>
        /// Gets the signal type of this Soundweb Connector
        /// </summary>
        SignalType SignalType { get; }

        /// <summary>
        /// Check this before calling GenerateSignalMeter.
        /// </summary>
        bool CanGenerateSignalMeter { get; }

        ISignalMeter GenerateSignalMeter();

        bool IsMuted { get; }
    }
}
