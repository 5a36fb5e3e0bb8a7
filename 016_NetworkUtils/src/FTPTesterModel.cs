/*
 * Holds the values entered for a single-file FTP test: host, port, credentials, one local and one
 * remote file, transfer progress and the current remote working directory.
 */
using System;

namespace NetworkUtils
{
    public class FTPTesterModel
    {
        #region Properties

        public string Host
        {
            get;
            set;
        }

        /// <summary>
        /// Null or unparsable input resets the port to 21, e.g. "ftp" gives 21 and "2121" gives
        /// 2121; a failed TryParse first writes 0, which the else branch replaces.
        /// </summary>
        public string Port 
        {
            get { return _port.ToString(); }
            set
            {
                if (value != null && int.TryParse(value, out _port))
                {

                }
                else
                {
                    _port = 21;
                }
            }
        }

        public string User
        {
            get; set;
        }

        public string Password
        {
            get; set;
        }

        public String LocalFile
        {
            get;
            set;
        }

        public String RemoteFile
        {
            get;
            set;
        }

        public double Progress
        {
            get;
            set;
        }

        public string CurrentWorkingDirectory
        {
            get;
            set;
        }

        #endregion // Properties

        #region Attributes

        int _port = 21;

        #endregion // Attributes
    }
}
