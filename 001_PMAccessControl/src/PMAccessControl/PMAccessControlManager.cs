using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Xml;
using AccessControl;
using EventLog;
using Foundation;

namespace PMAccessControl
{
    [Serializable]
    public class PMAccessControlManager
    {

        private const string USER_CHANGE_LOG_NAME = "User Change";

        private static readonly object _syncRoot = new object();

        private static PMAccessControlManager _instance = null;
        public static string _acmVersion = "1.0.0.1";

        private static IEventAggregator _eventAggregator = null; 

        public static void CreateInstance()
        {

            if (_instance == null)
            {
                CreateInstance((IEventAggregator)null);
            }
        }


        public static void CreateInstance(IEventAggregator eventAggregator)
        {
            if (_instance != null)
            {
                TelnetLog.Fail("Access Control Manager instance has already been set before.");
            }

            lock (_syncRoot)
            {

                _instance = new PMAccessControlManager();
                _instance.CreateNewSession();
                _eventAggregator = eventAggregator;
            }
        }

        public static PMAccessControlManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    if (!SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.AccessControl))
                    {
                        CreateInstance((IEventAggregator)null);
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Destroys the instance.
        /// </summary>
        public static void DestroyInstance()
        {
            TelnetLog.Assert(_instance != null);

            _instance = null;
        }

        public PMUser CurrentUser
        {
            get { return _currentUser; }
            set
            {
                var isLogOff = SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.AccessControlLogOff);
                if (!ReferenceEquals(_currentUser, value))
                {
                    var logOffStatus = isLogOff &&  _currentUser != null && value != null;
                    var logOutStatus = !isLogOff && _currentUser != null && value != null;
                    var initialLogin = !isLogOff && _currentUser == null && value != null && value.UserType == PMUserType.SystemEngineer;
                    var logOutForVenueStatus = !isLogOff && _currentUser != null && _currentUser.UserType == PMUserType.SystemEngineer && value == null;
                    var logOutForGuestsStatus = !isLogOff && _currentUser != null && value == null;
                    if (logOutForVenueStatus || logOutStatus || logOutForGuestsStatus)
                    {
                        var userTypeDesc = _currentUser != null ? PMUser.GetEnumerationDescription(_currentUser.UserType) : "Venue (System Engineer)";
                        LogEntry log = new LogEntry(
                            0,   //Node number
                            logType.DEBUG,  //Entry Type
                            logCategory.CONFIG, //Category
                            logPriority.LOPRI, //Priority
                            DateTime.Now, //Timestamp
                            USER_CHANGE_LOG_NAME,   //Module name
                            string.Format("{0} logged out" ,userTypeDesc)
                            );
                        TeltaNexLog.Log(log); //Put this LogEntry object into the mapped StreamBuffer

                    }
                    _currentUser = value;
                    if (_eventAggregator != null)
                    {
                        _eventAggregator.Publish(new SessionChangedMessage(), null);
                    }

                    if (logOutStatus || initialLogin || logOffStatus)
                    {
                        var userTypeDesc = value != null ? PMUser.GetEnumerationDescription(value.UserType) : "Venue (System Engineer)";
                        LogEntry log = new LogEntry(
                            0,   //Node number
                            logType.DEBUG,  //Entry Type
                            logCategory.CONFIG, //Category
                            logPriority.LOPRI, //Priority
                            DateTime.Now, //Timestamp
                            USER_CHANGE_LOG_NAME,   //Module name
                            string.Format("{0} logged in" ,userTypeDesc)
                            );
                        TeltaNexLog.Log(log); //Put this LogEntry object into the mapped StreamBuffer

                    }
                }
                else
                {
                    if (isLogOff && value != null && value.UserType == PMUserType.SystemEngineer)
                    {
                        var userTypeDesc = value != null ? PMUser.GetEnumerationDescription(value.UserType) : "Venue (System Engineer)";
                        LogEntry log = new LogEntry(
                            0,   //Node number
                            logType.DEBUG,  //Entry Type
                            logCategory.CONFIG, //Category
                            logPriority.LOPRI, //Priority
                            DateTime.Now, //Timestamp
                            USER_CHANGE_LOG_NAME,   //Module name
                             string.Format("{0} logged in", userTypeDesc)
                        );
                        TeltaNexLog.Log(log); //Put this LogEntry object into the mapped StreamBuffer
                    }
                }
            }
        }

        public bool IsAccessControlEnabled
        {
            get
            {
                return (SystemEngineer != null || FoHEngineer != null || Guest1 != null || Guest2 != null);
            }
        }

        public PMUser SystemEngineer
        {
            get { return _systemEngineer; }
            set
            {
                _systemEngineer = value;

                if (_systemEngineer == null)
                {
                    FoHEngineer = null;
                    Guest1 = null;
                    Guest2 = null;
                }
                

                if (_eventAggregator != null)
                {
                    _eventAggregator.Publish(new SessionChangedMessage(), null);
                }
            }
        }

        public PMUser FoHEngineer
        {
            get { return _foHEngineer; }
            set
            {
                if (!ReferenceEquals(_foHEngineer, value))
                {
                    _foHEngineer = value;

                    if (_eventAggregator != null)
                    {
                        _eventAggregator.Publish(new SessionChangedMessage(), null);
                    }
                }
            }
        }

        public PMUser Guest1
        {
            get { return _guest1; }
            set
            {
                if (!ReferenceEquals(_guest1, value))
                {
                    _guest1 = value;
                    if (_eventAggregator != null)
                    {
                        _eventAggregator.Publish(new SessionChangedMessage(), null);
                    }
                }
            }
        }

        public PMUser Guest2
        {
            get { return _guest2; }
            set
            {
                if (!ReferenceEquals(_guest2, value))
                {
                    _guest2 = value;
                    if (_eventAggregator != null)
                    {
                        _eventAggregator.Publish(new SessionChangedMessage(), null);
                    }
                }
            }
        }

        public string AccessControlStatus
        {
            get
            {
                if (SystemEngineer == null)
                    return "Access Control (Disabled)";

                return "Access Control (Enabled)";
            }
        }

        private PMUser _systemEngineer = null;
        private PMUser _currentUser = null;
        private PMUser _foHEngineer = null;
        private PMUser _guest1 = null;
        private PMUser _guest2 = null;

        private PMAccessControlManager()
        {

        }

        public static bool ToXml(XmlTextWriter xmlTextWriter)
        {
          
            try
            {
                byte[] unMappedArray = SerializeAccessControlData();
                xmlTextWriter.WriteStartElement("PMAccessControl");
                xmlTextWriter.WriteAttributeString("Version", _acmVersion);
                xmlTextWriter.WriteStartElement("PMAccessControlData");
                xmlTextWriter.WriteAttributeString("Len", unMappedArray.Length.ToString());
                xmlTextWriter.WriteBase64(unMappedArray, 0, unMappedArray.Length);
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.WriteEndElement();
                return true;
            }
            catch (Exception e)
            {
                TelnetLog.Assert(false, "Unable to write access control information to xml document.  Reason:  " + TeltaNexLog.dumpException(e));
            }

            return false;
        }

        public static bool FromXml(XmlTextReader xmlTextReader)
        {

            bool status = false;
            byte[] unMappedArray = null;

            while (xmlTextReader.Name != "PMAccessControl" && xmlTextReader.Read())
            {
            }

            if ((xmlTextReader.NodeType == XmlNodeType.Element) && (xmlTextReader.Name == "PMAccessControl") && (!xmlTextReader.IsEmptyElement))
            {
                try
                {
                    string version = xmlTextReader.GetAttribute("Version");
                    if (!string.IsNullOrEmpty(version))
                    {
                        if (version == _acmVersion)
                        {

                            // Start reading from this node					
                            xmlTextReader.ReadStartElement("PMAccessControl");
                            int len = 0;
                            string lenStr = xmlTextReader.GetAttribute("Len");
                            if (!string.IsNullOrEmpty(lenStr))
                            {			
                                len = Convert.ToInt32(lenStr);
                            }

                            xmlTextReader.ReadStartElement("PMAccessControlData");
                            unMappedArray = new byte[len];

                            // Read the Base64 data & save it into the unMappedArray as bytes
                            string base64Data = xmlTextReader.ReadString();

                            unMappedArray = System.Convert.FromBase64String(base64Data);
                            TelnetLog.Assert(unMappedArray.Length == len);

                            xmlTextReader.ReadEndElement();
                            xmlTextReader.ReadEndElement();

                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }

                // UnMapped the data back into the global variables to be used in the program
                if (unMappedArray != null)
                {
                    status = DeserializeAccessControlData(unMappedArray);
                }
            }
            return status;
        }

        public static byte[] SerializeAccessControlData()
        {
            // Setup up the binary formatter object to serialize your custom access control data
            BinaryFormatter formatter = new BinaryFormatter();

            // Also pre-allocate a memory stream for writing out binary data to.
            MemoryStream stream = new MemoryStream();

            // Create the Access Control Manager instance
            if (Instance == null)
            {
                CreateInstance();
            }

            // Serialize the current access control data into the file
            List<PMUser> usersToSerialize = new List<PMUser>
                {
                    Instance.SystemEngineer, 
                    Instance.FoHEngineer, 
                    Instance.Guest1, 
                    Instance.Guest2, 
                    Instance.CurrentUser
                };

            // Serialize the data to the memory stream for later writing
            formatter.Serialize(stream, usersToSerialize);

            // Compute the SHA Hash of the current data set using the API defined unique array (IMPORTANT: This array must be the same number of bytes before and after deserialization)
            byte[] accessControlCompanyCluster = new byte[8] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

            // create the hash and compute
            HMACSHA1 Sha1MacKey = new HMACSHA1(accessControlCompanyCluster);
            stream.Position = 0;
            byte[] hashValue = Sha1MacKey.ComputeHash(stream);

            // Write out the hash to the end of the memory stream so that it can be read and used to verify the file has not been modified internally
            stream.Write(hashValue, 0, hashValue.Length);

            // Export the contents of the memory stream to the byte array
            byte[] bytesToWriteToFile = stream.ToArray();
            return bytesToWriteToFile;

        }

        private static bool DeserializeAccessControlData(byte[] inputData)
        {

            try
            {
                if (inputData != null)
                {
                    // The hash is written after the data: read it from the last 20 bytes to determine if the file has been modified internally
                    byte[] hashValue = new byte[20];
                    Array.Copy(inputData, inputData.Length - 20, hashValue, 0, 20);

                    // Compute the SHA Hash of the stored data set using the API defined unique array, before anything in it is deserialized
                    byte[] accessControlSignature = new byte[8] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

                    // create the hash to compare with the hash in the file to determin if the file has been modified internally
                    HMACSHA1 HMACmd5 = new HMACSHA1(accessControlSignature);
                    byte[] encryptedContentValue = HMACmd5.ComputeHash(inputData, 0, inputData.Length - 20);

                    // Compare the encrypted hashes to determine if the file has been modified
                    if (!MD5HashPassword.AreEqual(encryptedContentValue, hashValue, 20))
                    {
                        TelnetLog.Assert(false, "Unable to read in access control information from xml document.  Document has been modified");
                        return false;
                    }

                    MemoryStream stream = new MemoryStream(inputData);

                // Ensure that the stream is seeked to the beginning of the file
                    stream.Seek(0, SeekOrigin.Begin);

                    // Setup up the binary formatter object to read custom access control data
                    BinaryFormatter formatter = new BinaryFormatter();

                    // Deserialize the binary stream (the hash after it is left unread)
                    List<PMUser> usersFromDeserialization = (List<PMUser>)formatter.Deserialize(stream);

                    foreach (var user in usersFromDeserialization)
                    {
                        if (user != null)
                        {
                            switch (user.UserType)
                            {
                                case PMUserType.SystemEngineer:
                                    Instance.SystemEngineer = user;
                                    break;
                                case PMUserType.FoHEngineer:
                                    Instance.FoHEngineer = user;
                                    break;
                                case PMUserType.Guest1:
                                    Instance.Guest1 = user;
                                    break;
                                case PMUserType.Guest2:
                                    Instance.Guest2 = user;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    Instance.CurrentUser = usersFromDeserialization[usersFromDeserialization.Count - 1];
                    return true;
                }
            }
            catch (Exception ex)
            {
                string accessControlReadErrorMessage = string.Format("Unable to read in access control information from xml document.  Error was:  {0}",
                    EventLog.TeltaNexLog.dumpException(ex));
                TelnetLog.Assert(false, accessControlReadErrorMessage);
            }
            return false;
        }
        /// <summary>
        /// Get Rid of System Engineer, FOH, Venue and Guest
        /// </summary>
        public void CreateNewSession()
        {
            CurrentUser = null;
            SystemEngineer = null;
            FoHEngineer = null;
            Guest1 = null;
            Guest2 = null;

            if (_eventAggregator != null)
            {
                _eventAggregator.Publish(new SessionChangedMessage(), null);
            }
        }
    }
}
