/*
 * Downloads a list of files over FTP one after another and hands them back together in memory
 * through a single completion event. RequestGetFiles cancels any earlier transfer, prepares the
 * request and starts the first download. Each completion handler reads the local file into a
 * read-only MemoryStream, deletes it, advances _fileIndex and starts the next download on the same
 * transfer object. On cancellation or error, the streams collected so far are disposed and the
 * event is raised without streams; after the last file it is raised with name and stream pairs.
 * The handler is attached before each download and detached on each completion, so it runs once
 * per file.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Net;
using Foundation.Interfaces;

namespace NetworkUtils
{
    public class FTPMultiFileDownload : FTPMultiFileTransfer
    {
        /// <summary>
        /// Private backing delegate for RequestGetFilesCompleted; Dispose sets it to null so
        /// subscribers are released.
        /// </summary>
        private event EventHandler<RALRAREXGetFileEventArgs> _requestGetFilesCompleted;
        private string[] _filenames;
        private MemoryStream[] _streams;
        /// <summary>
        /// Set by RaiseDownloadCompleted, so the outer catch can tell an exception thrown after the
        /// event was raised (rethrown) from one thrown by the download chain (reported).
        /// </summary>
        private bool _completedRaised;

        #region "Constructor"
        public FTPMultiFileDownload(IFTPClient ftpClient)
            : base(ftpClient)
        {


        }
        #endregion

        #region "Events"
        public event EventHandler<RALRAREXGetFileEventArgs> RequestGetFilesCompleted
        {
            /// <summary>
            /// Event RequestGetFilesCompleted happens each time the multiple file download completes
            /// successfully, fails, or is canceled
            /// </summary>
            add
            {
                CheckDisposed();
                _requestGetFilesCompleted += value;
            }
            remove
            {
                CheckDisposed();
                _requestGetFilesCompleted -= value;
            }
        }
        #endregion

        #region "Download Files Methods"
        /// <summary>
        /// Returns 0 without starting anything when the list is null or empty; otherwise returns
        /// _requestID for matching against the completion event.
        /// </summary>
        public ulong RequestGetFiles(IEnumerable<string> filenames, ushort uniquer, IPAddress ipAddress)
        {
            CheckDisposed();

            // Runs before the empty-input check, so even an empty request cancels a transfer
            // already in progress.
            CancelFileTransfer();
            if (filenames == null || filenames.Count() == 0)
            {
                return 0;
            }

            InitXfer(uniquer, ipAddress);
            _filenames = filenames.ToArray();
            _streams = new MemoryStream[_filenames.Length];

            StartNextDownload();

            return _requestID;
        }

        /// <summary>
        /// Pairs each name with the stream at the same index; called only when _completedSuccess is
        /// set, which means every slot has been filled.
        /// </summary>
        private Tuple<string, Stream>[] CreateFileStreams()
        {
            var res = new Tuple<string, Stream>[_filenames.Length];
            for (int i = 0; i < _filenames.Length; ++i)
            {
                res[i] = new Tuple<string, Stream>(_filenames[i], _streams[i]);
            }

            return res;
        }


        private void _ftpFileDownloader_DownloadCompleted(object sender, FTPEventArgs e)
        {
            // Cleared on entry so that only a throw from inside RaiseDownloadCompleted is
            // rethrown.
            _completedRaised = false;
            try
            {
                // Must be detached before StartNextDownload attaches it again; otherwise the
                // handler would run twice for the next file.
                _ftpFileTransfer.DownloadCompleted -= _ftpFileDownloader_DownloadCompleted;
                _inProgress = false;

                if (e.Cancelled || e.Error != null)
                {
                    CleanupStreams();
                    RaiseDownloadCompleted(e);
                    return;
                }

                // Put file in memory stream, no longer need to access the temporary file
                byte[] buffer = null;
                try
                {
                    buffer = File.ReadAllBytes(_ftpFileTransfer.LocalFilename);
                    File.Delete(_ftpFileTransfer.LocalFilename);
                }
                catch (Exception ex)
                {
                    e.Error = ex;
                    CleanupStreams();
                    RaiseDownloadCompleted(e);
                    return;
                }

                // The buffer is wrapped, not copied, and the stream is not writable.
                _streams[_fileIndex] = new MemoryStream(buffer, false);
                // With three files, the third completion moves _fileIndex from 2 to 3, which
                // reaches the length and ends the request successfully.
                if (++_fileIndex >= _filenames.Length)
                {
                    _completedSuccess = true;
                    RaiseDownloadCompleted(e);
                    return;
                }

                StartNextDownload();
            }
            catch (Exception ex)
            {
                // Once the event has been raised, raising it a second time for the same request is
                // avoided and the exception propagates instead.
                if (_completedRaised)
                {
                    throw;
                }
                e.Error = ex;
                CleanupStreams();
                RaiseDownloadCompleted(e);
            }
        }

        private void StartNextDownload()
        {
            _inProgress = true;
            _ftpFileTransfer.DownloadCompleted += _ftpFileDownloader_DownloadCompleted;
            // Port 21 is the standard FTP control port.
            _ftpFileTransfer.DownloadFileAsync(_filenames[_fileIndex], Username, Password, _uniquer, _ipAddress, 21);
        }

        /// <summary>
        /// NumberFilesProcessed is the count of files finished before a stop. _completedEvent is
        /// set even when nobody subscribes.
        /// </summary>
        private void RaiseDownloadCompleted(FTPEventArgs e)
        {
            _completedRaised = true;
            if (_requestGetFilesCompleted != null)
            {
                RALRAREXGetFileEventArgs e2 = new RALRAREXGetFileEventArgs()
                {
                    Cancelled = e.Cancelled,
                    Error = e.Error,
                    FileStreams = _completedSuccess ? CreateFileStreams() : null,
                    NumberFilesProcessed = this._fileIndex,
                    RequestID = this._requestID
                };
                _requestGetFilesCompleted(this, e2);
            }
            _completedEvent.Set();
        }
        #endregion

        #region "Dispose"

        /// <summary>
        /// Handlers are dropped before base cleanup, so no completion reaches subscribers during
        /// disposal.
        /// </summary>
        public override void Dispose()
        {
            _requestGetFilesCompleted = null;
            base.Dispose();
        }

        /// <summary>
        /// Disposes each non-null stream and drops the array; this runs before a failure is
        /// reported, which is why no streams appear in that event.
        /// </summary>
        private void CleanupStreams()
        {
            if (_streams != null)
            {
                for (int i = 0; i < _streams.Length; ++i)
                {
                    if (_streams[i] != null)
                    {
                        _streams[i].Dispose();
                        _streams[i] = null;
                    }
                }

                _streams = null;
            }
        }

        #endregion
    }
}
