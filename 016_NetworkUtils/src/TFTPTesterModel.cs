/*
 * Holds the values entered for a TFTP test: host, port, one local and one remote file, progress
 * and the message returned by the server.
 */
using System;

namespace NetworkUtils
{
    public class TFTPTesterModel
    {
        #region Properties

        public string Host
        {
            get;
            set;
        }

        /// <summary>
        /// Same fallback rule as the FTP models, but to 69: null or "x" gives 69, "6969" gives
        /// 6969.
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
                    _port = 69;
                }
            }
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

        public string ServerMessage
        {
            get;
            set;
        }

        #endregion // Properties

        #region Attributes

        int _port = 69;

        #endregion // Attributes
    }
}
