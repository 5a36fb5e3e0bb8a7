using System;
using System.Xml;
using System.Xml.Linq;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Networking;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// A device without a network node of its own (a passive speaker, a port of another maker's
    /// device), made from its description file. It keeps the IP address it is reached at and
    /// whether it fires to the rear.
    /// </summary>
    public class PassiveDevice : global::Storage.Device, IPassiveDeviceModel
    {
        private const string XML_IP_ADDRESS = "IPAddress";
        private const string XML_REAR_FIRING = "IsRearFiring";

        private string _ipAddress = string.Empty;
        private bool _isRearFiring;

        public PassiveDevice(UInt16 address, bool online, IQMessaging messaging, IProductInfo pi)
            : base(address, online, messaging, pi)
        {
        }

        public PassiveDevice(UInt16 address, bool online, IQMessaging messaging, XmlTextReader r, IProductInfo pi)
            : base(address, online, messaging, r, pi)
        {
        }

        protected override string DEVICE_STRING
        {
            get { return "passiveDevice"; }
        }

        public string IPAddress
        {
            get { return _ipAddress; }
            set
            {
                _ipAddress = value ?? string.Empty;
                NotifyOfPropertyChange("IPAddress");
            }
        }

        public bool IsRearFiring
        {
            get { return _isRearFiring; }
            set
            {
                _isRearFiring = value;
                NotifyOfPropertyChange("IsRearFiring");
            }
        }

        public override XElement ToXml()
        {
            XElement data = base.ToXml();
            data.Add(new XAttribute(XML_IP_ADDRESS, IPAddress), new XAttribute(XML_REAR_FIRING, IsRearFiring));
            return data;
        }

        public override void FromXml(XElement dataElement)
        {
            base.FromXml(dataElement);
            if (dataElement == null)
                return;
            _ipAddress = (string)dataElement.Attribute(XML_IP_ADDRESS) ?? string.Empty;
            _isRearFiring = (bool?)dataElement.Attribute(XML_REAR_FIRING) ?? false;
        }
    }
}
