using System.Xml;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Networking;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// A node of a Crown amplifier; the device browser lists these, and the program's node
    /// factory makes the amplifiers of the product catalogue as these.
    /// </summary>
    public class CrownNode : Node
    {
        public CrownNode(ushort address, bool online, IQMessaging msg, IVenueElementKey key = null)
            : base(address, online, msg, key)
        {
        }

        /// <summary>
        /// A new amplifier of the product, with a new venue key.
        /// </summary>
        public CrownNode(ushort address, bool online, IQMessaging msg, IProductInfo productInfo)
            : base(address, online, msg, KeyFactory.MakeNewKey(VenueElementKeyType.Device))
        {
            ProductInfo = productInfo;
        }

        /// <summary>
        /// An amplifier of the product read from its saved form, under the key saved with it.
        /// </summary>
        public CrownNode(ushort address, bool online, IQMessaging msg, XmlTextReader r, IProductInfo productInfo)
            : base(address, online, msg)
        {
            ProductInfo = productInfo;
            FromXml(r);
            if (Key == null)
            {
                Key = KeyFactory.MakeNewKey(VenueElementKeyType.Device);
            }
        }
    }
}
