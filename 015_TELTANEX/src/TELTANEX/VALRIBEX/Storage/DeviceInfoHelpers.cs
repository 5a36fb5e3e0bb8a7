using Foundation;
using Foundation.Interfaces;
using System;
using System.IO;
using System.Xml;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage {
    /// <summary>
    /// Helpers to support access to device data, files..
    /// </summary>
    public class DeviceInfoHelpers {
        /// <summary>
        /// Loads the device information.
        /// </summary>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="productName">Name of the product.</param>
        /// <returns></returns>
        public static DeviceInfo LoadDeviceInfo(string groupName, string productName) {
            // An empty DeviceInfo is the result on every failure path, so callers never receive
            // null from this method.
            DeviceInfo devInfo = new DeviceInfo();

            TelnetLog.Assert(!String.IsNullOrEmpty(groupName));
            TelnetLog.Assert(!String.IsNullOrEmpty(productName));

            if((!String.IsNullOrEmpty(groupName)) && (!String.IsNullOrEmpty(productName))) {
                // VT4889-M4 products load nothing unless the application runs in InTorbevel mode.
                if(productName.Contains( "VT4889-M4" ) && !TeltaNexApplication.InTorbevelMode) {
                    return devInfo;
                }

                // go get deviceinfo xml
                string fullName = groupName + ".";
                fullName += productName + ".deviceinfo";
                try {
                    // replace illegal (for file path) chars
                    int illegalCharIndex = fullName.IndexOfAny(TeltaNexStrings.ILLEGAL_FILE_CHARS);
                    // Each pass replaces every occurrence of one illegal character, so the loop
                    // ends once none remain.
                    while(illegalCharIndex >= 0) {
                        fullName = fullName.Replace(fullName[illegalCharIndex], '_');
                        illegalCharIndex = fullName.IndexOfAny(TeltaNexStrings.ILLEGAL_FILE_CHARS);
                    }
                } catch(Exception ex) {
                    return devInfo;
                }

                try {
                    // look in the install dir on the user machine
                    fullName = Path.Combine(RegistryAccess.GetInstallDirectory(),
                                                        @"devices\" + fullName);
                    // A missing file is not an error: the empty DeviceInfo is returned instead of
                    // throwing.
                    if(!File.Exists(fullName)) {
                        return devInfo;
                    }
                } catch(Exception ex) {
                    return devInfo;
                }

                // The file is looked up as "group.product.deviceinfo" in the devices folder under
                // the install directory.
                return ReadDeviceInfo(fullName);
            }
            return devInfo;
        }

        /// <summary>
        /// Any read or parse failure is swallowed, and the DeviceInfo is returned as far as it got.
        /// </summary>
        public static DeviceInfo ReadDeviceInfo(string filename) {
            DeviceInfo di = new DeviceInfo();

            try {
                // open xml file 
                using(XmlTextReader xmlRead = new XmlTextReader(filename)) {
                    xmlRead.WhitespaceHandling = WhitespaceHandling.None;

                    di.LoadFromXml(xmlRead);

                    xmlRead.Close();
                    return di;
                }
            } catch(Exception ex) {
                return di;
            }
        }
    }
} // TELTANEX.VALRIBEX.Storage
