using System;

namespace NetworkUtils
{
    /// <summary>
    /// Ends one FTP transfer. Message carries the path of the local file on success.
    /// </summary>
    public class FTPEventArgs : EventArgs
    {
        public bool Cancelled { get; set; }
        public Exception Error { get; set; }
        public string Message { get; set; }
    }

    public class FTPProgressArgs : EventArgs
    {
        /// <summary>
        /// Bytes moved since the previous progress report.
        /// </summary>
        public ulong BytesTransferred { get; set; }
        public ulong BytesPerSecond { get; set; }
        public TimeSpan ElapsedTime { get; set; }
    }
}
