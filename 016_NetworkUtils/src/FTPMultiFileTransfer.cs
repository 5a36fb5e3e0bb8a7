using System;
using System.Net;
using System.Threading;

namespace NetworkUtils
{
    /// <summary>
    /// Shared state of a transfer of several files over one FTP client, one file at a time. Each
    /// request gets a new id; _completedEvent is set while no request is running.
    /// </summary>
    public abstract class FTPMultiFileTransfer : IDisposable
    {
        static long _lastRequestID;

        protected IFTPClient _ftpFileTransfer;
        protected ulong _requestID;
        protected ushort _uniquer;
        protected IPAddress _ipAddress;
        protected int _fileIndex;
        protected bool _inProgress;
        protected bool _completedSuccess;
        protected readonly ManualResetEvent _completedEvent = new ManualResetEvent(true);
        bool _disposed;

        protected FTPMultiFileTransfer(IFTPClient ftpClient)
        {
            if (ftpClient == null)
            {
                throw new ArgumentNullException("FTPMultiFileTransfer constructor");
            }
            _ftpFileTransfer = ftpClient;
        }

        public string Username { get; set; }
        public string Password { get; set; }

        protected void InitXfer(ushort uniquer, IPAddress ipAddress)
        {
            _uniquer = uniquer;
            _ipAddress = ipAddress;
            _fileIndex = 0;
            _completedSuccess = false;
            _requestID = (ulong)Interlocked.Increment(ref _lastRequestID);
            _completedEvent.Reset();
        }

        /// <summary>
        /// Cancels the file being transferred and waits until the request has reported its end.
        /// </summary>
        public void CancelFileTransfer()
        {
            CheckDisposed();
            if (_inProgress)
            {
                _ftpFileTransfer.CancelAsyncRequest();
                _completedEvent.WaitOne();
            }
        }

        protected void CheckDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        public virtual void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            CancelFileTransfer();
            _disposed = true;
            _ftpFileTransfer.Dispose();
            _completedEvent.Close();
        }
    }
}
