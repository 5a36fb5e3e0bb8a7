using System;

namespace TELTANEX.VALRIBEX.Networking
{
    /// <summary>A device on the network moved from one HiQnet address to another.</summary>
    public delegate void NetworkNodeAddressChangedHandler(ushort nodeAddressOld, ushort nodeAddressNew);

    /// <summary>Two devices on the network answer to one HiQnet address.</summary>
    public delegate void NetworkNodeAddressConflictHandler(ushort nodeAddress);

    /// <summary>The network went online or offline.</summary>
    public delegate void OnlineDelegate(object sender, EventArgs e);
}
