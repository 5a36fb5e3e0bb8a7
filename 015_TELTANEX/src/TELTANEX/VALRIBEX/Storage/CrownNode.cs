using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Networking;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// A node of a Crown amplifier; the device browser lists these.
    /// </summary>
    public class CrownNode : Node
    {
        public CrownNode(ushort address, bool online, IQMessaging msg, IVenueElementKey key = null)
            : base(address, online, msg, key)
        {
        }
    }
}
