using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// State variable entry that also carries the device it came from and the kind of change.
    /// </summary>
    public interface IAKGSVObject : IDeviceStateVariable
    {
        object Device { get; set; }
        eSvChangeType Type { get; set; }
    }

    public enum eSvChangeType
    {
        /// <summary>
        /// Zero is Invalid, so an unset change type can be told apart from New, Sync or Clash.
        /// </summary>
        Invalid = 0,
        New,
        Sync,
        Clash
    }
}
