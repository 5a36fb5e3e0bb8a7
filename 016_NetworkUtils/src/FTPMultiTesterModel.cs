/*
 * Holds the settings of a multi-file FTP test (host, port, credentials, paired local and remote
 * file lists, progress and a result message) and turns the file lists into streams ready to send.
 * MakeFileStreams reads each local file fully into memory and pairs it with the remote name at the
 * same index, so both arrays must be filled in step before it is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace NetworkUtils
{
    public class FTPMultiTesterModel
    {
        #region Properties

        public IPAddress Host
        {
            get;
            set; 
        }

        /// <summary>
        /// Any string int.TryParse accepts is kept as is, so "2121" gives 2121; null or "abc" gives
        /// 21, the else branch replacing the 0 that a failed TryParse writes.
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

        public UInt16 Uniquer
        {
            get; set;
        }

        public String[] LocalFile
        {
            get;
            set;
        }

        public String[] RemoteFile
        {
            get;
            set;
        }

        public double Progress
        {
            get;
            set;
        }

        public string MessageResult
        {
            get;
            set;
        }

        #endregion // Properties

        #region Construction/Destruction

        /// <summary>
        /// Empty arrays let MakeFileStreams read Length directly; assigning null to either list
        /// later would make that read throw outside the try.
        /// </summary>
        public FTPMultiTesterModel()
        {
            RemoteFile = new string[] { };
            LocalFile = new string[] { };
            Host = IPAddress.None;
        }

        #endregion // Construction/Destruction

        #region Public Methods

        /// <summary>
        /// Returns null when there are no local files, when the arrays differ in length, or when
        /// any file cannot be read (after reporting the exception); LocalFile {a, b} with
        /// RemoteFile {x, y} gives (x, bytes of a) then (y, bytes of b).
        /// </summary>
        public IEnumerable<Tuple<string, Stream>> MakeFileStreams()
        {

            if (LocalFile.Length == 0)
            {
                return null;
            }

            if (LocalFile.Length != RemoteFile.Length)
            {
                return null;
            }

            List<Tuple<String, Stream>> streams = new List<Tuple<string, Stream>>();

            for (int index = 0; index < LocalFile.Length; ++index)
            {
                try
                {
                    MemoryStream stream = new MemoryStream(File.ReadAllBytes(LocalFile[index]));
                    streams.Add(new Tuple<string, Stream>(RemoteFile[index], stream));
                }
                catch (Exception ex)
                {
                    Foundation.ExceptionTracker.Send(ex);
                    return null;
                }
            }

            return streams;
        }

        #endregion // Public Methods

        #region Attributes

        int _port = 21;

        #endregion // Attributes
    }
}
