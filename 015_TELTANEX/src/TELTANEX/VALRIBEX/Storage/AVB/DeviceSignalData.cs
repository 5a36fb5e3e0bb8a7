/*
 * Holds a device's name and its 16-bit ID. The ID is set at construction, while the name can be
 * changed later.
 */
using System;

namespace TELTANEX.VALRIBEX.Storage.AVB {

    public class DeviceSignalData {

        public DeviceSignalData(string deviceName, UInt16 deviceID) {
            _devicename = deviceName;
            _deviceID = deviceID;
        }

        public UInt16 DeviceID {
            get { return _deviceID; }
            // Only this class can change the ID.
            private set { _deviceID = value; }
        }

        public string DeviceName {
            get { return _devicename; }
            set { _devicename = value; }
        }

        private UInt16 _deviceID;
        private string _devicename;
    }
} // TELTANEX.VALRIBEX.Storage.AVB
