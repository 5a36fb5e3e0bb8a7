// Stand-in for the HiQnet devices on the network (amplifiers and processors), which are not
// rebuilt. The devices are listed in a device file, one a line; each keeps its address, name and
// state and the values written to it, and returns them when asked. No message goes on a wire.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;

namespace HiQnetDevices
{
    /// <summary>
    /// One device on the network.
    /// </summary>
    public class HiQnetDevice
    {
        private readonly Dictionary<Tuple<byte, uint, ushort>, object> _values = new Dictionary<Tuple<byte, uint, ushort>, object>();

        public HiQnetDevice(ushort address, string className, string name, IPAddress ipAddress, uint serialNumber)
        {
            Address = address;
            ClassName = className;
            Name = name;
            IPAddress = ipAddress;
            SerialNumber = serialNumber;
        }

        public ushort Address { get; set; }
        public string ClassName { get; private set; }
        public string Name { get; set; }
        public IPAddress IPAddress { get; private set; }
        public uint SerialNumber { get; private set; }
        public int State { get; set; }

        /// <summary>
        /// A locally administered Ethernet address made from the serial number: 02-00 and the
        /// serial number's four bytes, high byte first.
        /// </summary>
        public byte[] MacAddress
        {
            get { return new byte[] { 2, 0, (byte)(SerialNumber >> 24), (byte)(SerialNumber >> 16), (byte)(SerialNumber >> 8), (byte)SerialNumber }; }
        }

        /// <summary>
        /// Keeps the value written to the parameter or attribute id of the object (virtual device
        /// and object address) of this device.
        /// </summary>
        public void SetValue(byte virtualDevice, uint objectAddress, ushort id, object value)
        {
            lock (_values)
            {
                _values[Tuple.Create(virtualDevice, objectAddress, id)] = value;
            }
        }

        /// <summary>
        /// The value last written there; false when none was.
        /// </summary>
        public bool TryGetValue(byte virtualDevice, uint objectAddress, ushort id, out object value)
        {
            lock (_values)
            {
                return _values.TryGetValue(Tuple.Create(virtualDevice, objectAddress, id), out value);
            }
        }

        /// <summary>
        /// Reads a device file: one device a line, as tab-separated fields
        /// "address, class name, name, IP address, serial number" (address and serial number in
        /// decimal); blank lines and lines starting with # are skipped. A line that does not read
        /// throws a FormatException naming its line number.
        /// </summary>
        public static List<HiQnetDevice> ReadDeviceFile(string path)
        {
            var devices = new List<HiQnetDevice>();
            int lineNumber = 0;
            foreach (string line in File.ReadAllLines(path))
            {
                lineNumber++;
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                {
                    continue;
                }
                string[] fields = line.Split('\t');
                ushort address;
                IPAddress ipAddress;
                uint serialNumber;
                if (fields.Length != 5
                    || !ushort.TryParse(fields[0], NumberStyles.None, CultureInfo.InvariantCulture, out address)
                    || !IPAddress.TryParse(fields[3], out ipAddress)
                    || !uint.TryParse(fields[4], NumberStyles.None, CultureInfo.InvariantCulture, out serialNumber))
                {
                    throw new FormatException(string.Format("{0}, line {1}: expected address, class name, name, IP address and serial number, separated by tabs.", path, lineNumber));
                }
                devices.Add(new HiQnetDevice(address, fields[1], fields[2], ipAddress, serialNumber));
            }
            return devices;
        }
    }
}
