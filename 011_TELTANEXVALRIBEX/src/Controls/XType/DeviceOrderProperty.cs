using System;
using System.Collections.ObjectModel;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Controls.XType
{
    /// <summary>
    /// The device frame's device order as the property grid edits it: it reads the frame's current
    /// order each time and writes an edited order back to the frame.
    /// </summary>
    public class DeviceOrderProperty
    {
        private readonly TeltaNexDeviceFrame _frame;
        private readonly Func<ReadOnlyCollection<INameAndAddress>> _getDevices;

        public DeviceOrderProperty(TeltaNexDeviceFrame frame, Func<ReadOnlyCollection<INameAndAddress>> getDevices)
        {
            _frame = frame;
            _getDevices = getDevices;
        }

        public ReadOnlyCollection<INameAndAddress> Devices
        {
            get { return _getDevices(); }
            set { _frame.Devices = value; }
        }
    }
}
