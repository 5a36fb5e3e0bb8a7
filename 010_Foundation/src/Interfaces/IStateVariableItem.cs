/*
 * Describes a reference to a state variable by class ID, SV ID and network address. The item can
 * be attached to a device state variable, subscribed for changes and written to XML.
 */
using System.Windows;
using System.Xml;
using Foundation.Interfaces;
using Utilities;

namespace Foundation.Interfaces
{
    public interface IStateVariableItem
    {
        ushort svClassID { get; set; }
        ushort svID { get; set; }
        Utilities.IQNetAddress iAddr { get; set; }
        bool isAttached { get; }

        string ObjectAddrStr { get; set; } // serialized format of the device address
        void Attach();
        void Detach();
        void SubscribeSvChangedEvents(StateVariableChangeHandler controlSvChangedEventHandler);
        void UnsubscribeSvChangedEvents(StateVariableChangeHandler controlSvChangedEventHandler);

        IDeviceStateVariable SV { get; set; }

        /// <summary>
        /// This overload is handed the device state variable directly, while the parameterless
        /// Attach receives none.
        /// </summary>
        void Attach(IDeviceStateVariable dsv);

        ushort ObjectClassID { get; set; }

        void ToXml(XmlTextWriter w);
    }
}
