// Stand-in for USBClassLibrary.USBClass, the outside library that reports USB device arrival and
// removal. It reads the device-change window messages the caller passes on and raises the
// matching event; it talks to no device itself.
using System;

namespace USBClassLibrary
{
    public class USBClass
    {
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        private bool _registered;

        public class USBDeviceEventArgs : EventArgs
        {
        }

        public delegate void USBDeviceEventHandler(object sender, USBDeviceEventArgs e);

        public event USBDeviceEventHandler USBDeviceAttached;
        public event USBDeviceEventHandler USBDeviceRemoved;

        /// <summary>Starts (true) or stops (false) passing on the device changes seen by the given window.</summary>
        public bool RegisterForDeviceChange(bool register, IntPtr windowHandle)
        {
            _registered = register && windowHandle != IntPtr.Zero;
            return true;
        }

        /// <summary>Raises USBDeviceAttached or USBDeviceRemoved for a device-change message.</summary>
        public void ProcessWindowsMessage(int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (!_registered || msg != WM_DEVICECHANGE)
                return;

            switch (wParam.ToInt32())
            {
                case DBT_DEVICEARRIVAL:
                    USBDeviceAttached?.Invoke(this, new USBDeviceEventArgs());
                    break;
                case DBT_DEVICEREMOVECOMPLETE:
                    USBDeviceRemoved?.Invoke(this, new USBDeviceEventArgs());
                    break;
            }
        }
    }
}
