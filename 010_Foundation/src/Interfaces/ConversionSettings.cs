using System;
using System.Linq;
using System.Net;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Inputs needed to build one serial control message for a state variable.
    /// </summary>
    public class ConversionSettings
    {
        private SerialMessageFormat _format;

        public IDeviceStateVariable SV { get; set; }
        public SerialType SerialType { get; set; }
        public String Separator { get; set; } // between setting letter and value
        public String Prefix { get; set; }    // between address and setting letter
        public ushort SourceAddress { get; set; } // source address, device address as assigned by soundweb.
        /// <summary>
        /// Nullable, so null means no period has been given.
        /// </summary>
        public ushort? SerialPeriod { get; set; }

        public SerialMessageFormat Format { get { return _format; } set { _format = value; } }

        /// <summary>
        /// Nullable; null means no preset number applies to this message.
        /// </summary>
        public int? PresetNumber { get; set; }

        /// <summary>
        /// The device state value to serialize.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Construct a serial string by bumping the current value by this amount (in percent of range)
        /// </summary>
        public double? BumpPercentage { get; set; }

        public ValueBase ValueBase { get; set; }
        public IPAddress IPAddress { get; set; }
        /* FYI: The below SerialNumber is always from the device. Not in the serial messaging */
        public Guid SerialNumber { get; set; }
    }
}
