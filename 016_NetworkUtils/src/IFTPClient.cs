using System;
using System.Net;

namespace NetworkUtils
{
    /// <summary>
    /// Downloads one remote file at a time into a temporary local file, named by LocalFilename
    /// once DownloadCompleted is raised.
    /// </summary>
    public interface IFTPClient : IDisposable
    {
        event EventHandler<FTPEventArgs> DownloadCompleted;
        event EventHandler<FTPProgressArgs> TransferProgress;
        string LocalFilename { get; }
        void DownloadFileAsync(string remoteFilename, string username, string password, ushort uniquer, IPAddress ipAddress, int port);
        void CancelAsyncRequest();
    }

    /// <summary>
    /// Fetches a device's event log file over FTP.
    /// </summary>
    public interface IEventLogDownloader : IDisposable
    {
        event EventHandler<FTPEventArgs> DownloadCompleted;
        event EventHandler<FTPProgressArgs> TransferProgress;
        void DownloadEventLogAsync(ushort nodeID, IPAddress ftpServer, int port, string username, string password, string remoteFilename);
        void CancelAsyncRequest();
    }
}
