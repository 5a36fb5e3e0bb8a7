using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Foundation;
using Foundation.Interfaces;
using Foundation.Interfaces.Controls;

namespace Controls.Models
{
    /// <summary>
    /// Represents an element node of the type browser tree.
    /// </summary>
    [DebuggerStepThrough]
    public class TypeBrowserTreeItemModel : TypeBrowserTreeItemBaseModel, IDragSource
    {
        /// <summary>
        /// Milliseconds the constructor waits for a drive's attribute check before giving up and
        /// treating it as a directory.
        /// </summary>
        private const int QUERY_TIMEOUT = 300;
        private BackgroundWorker _backGround;
        private readonly List<ITypeBrowserTreeItem> _children = new List<ITypeBrowserTreeItem>();
        /// <summary>
        /// Guards _children, which the drive's background worker fills while the UI thread may read
        /// or clear it.
        /// </summary>
        private object _childrenLockingObject = new object();
        private ITypeBrowserTreeStore _store;
        private bool _isDisposed;
        private bool _isDrive;
        private bool _isSystemDrive;
        private bool _isDirectory;
        private bool _isCDROM;

        /// <summary>
        /// Initializes a new instance of the <see cref="TypeBrowserTreeItemModel"/> class.
        /// </summary>
        /// <param name="filePath">The file path represented by the node.</param>
        /// <param name="store">The node store the node belongs to.</param>
        /// <param name="isDrive">Indicate if the node is a drive.</param>
        public TypeBrowserTreeItemModel(string filePath, ITypeBrowserTreeStore store, bool isDrive)
        {
            // Drive nodes block here for up to QUERY_TIMEOUT while their attributes are read;
            // other nodes read them synchronously.
            _filePath = filePath;
            _store = store;
            _isDrive = isDrive;
            DriveAccessCheck();

            // Only drive and optical roots get a worker; folder and file nodes are filled by their
            // drive's worker.
            if (_isDrive || IsCDRom)
            {
                string systemDrive = Path.GetPathRoot(Environment.SystemDirectory);
                _isSystemDrive = string.Equals(filePath, systemDrive, StringComparison.InvariantCultureIgnoreCase);

                // If its a drive we populate its children in seperate thread for better performance
                _backGround = new BackgroundWorker();
                _backGround.DoWork += OnDoWork;
                _backGround.RunWorkerCompleted += OnTaskCompleted;
                _backGround.WorkerSupportsCancellation = true;

                // Populate the child nodes of a removable media immediately.
                if (IsCDRom)
                {
                    // Optical drives start scanning at construction instead of waiting for the
                    // user to expand them.
                    CreateChildren();
                }
            }
        }

        /// <inheritdoc />
        public override ICollection<ITypeBrowserTreeItem> Children
        {
            get { return _children; }
        }

        /// <inheritdoc />
        public override bool IsDirectory
        {
            get { return _isDirectory; }
        }

        /// <inheritdoc />
        public override bool IsDrive
        {
            get { return _isDrive; }
        }

        /// <summary>
        /// Gets  a value indicating whether directory icon is to be displayed or not
        /// </summary>
        public bool ShowDirectoryIcon
        {
            // Level zero is a drive root, which uses its own icon even though it counts as a
            // directory.
            get { return IsDirectory && Level > 0; }
        }

        /// <inheritdoc />
        public override bool IsExpanded
        {
            get
            {
                return base.IsExpanded;
            }
            set
            {
                base.IsExpanded = value;
                // Each expansion asks the store to rebuild the visible children, deferred until
                // the application is idle.
                if (base.IsExpanded)
                {
                    IdleMethodManager.Queue(RefreshCurrentNode);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the expand/cllapse button to be displayed or not.
        /// </summary>
        public bool ShowExpander
        {
            get
            {
                if (_children == null)
                {
                    return false;
                }
                return _children.Any();
            }
        }

        /// <inheritdoc />
        public override string Name
        {
            get
            {
                // Drive paths such as a root have no file name part, so the whole path is shown.
                return _isDrive ? _filePath : Path.GetFileName(_filePath);
            }
        }

        /// <inheritdoc />
        public bool IsDragSource { get { return true; } }

        /// <inheritdoc />
        public object ProvideDataObject()
        {
            // Presence is refreshed first so a file deleted since the last check is not handed to
            // the drop target.
            UpdateFilePresenceStatus();
            if (IsDirectory)
            {
                if (_children.Count > 0)
                {
                    // A folder with any selected child gives no data; only a folder with no
                    // selected children drags all of its files.
                    bool anySelected;
                    lock (_childrenLockingObject)
                    {
                        anySelected = _children.Any(x => x.IsSelected);
                    }
                    if (!anySelected)
                    {
                        var files = new List<object>();
                        AddFilesToList(files);
                        // Returns null rather than an empty list so an empty folder does not start
                        // a drag.
                        if (files.Any())
                        {
                            return files;
                        }
                    }
                }
            }
            else
            {
                // A missing file gives no data, so the drag does not start.
                if (!FileNotPresent)
                {
                    return FullPath;
                }
            }
            return null;
        }

        /// <inheritdoc />
        public override void UpdateFilePresenceStatus()
        {
            // Drives are never marked missing.
            if (!_isDrive)
            {
                if (IsDirectory)
                {
                    bool currentStatus = !FileNotPresent;
                    bool latest = System.IO.Directory.Exists(_filePath);
                    // Children are only rechecked when the folder's own presence changes, which
                    // avoids walking the subtree on every call.
                    if (currentStatus != latest)
                    {
                        FileNotPresent = !latest;
                        _children?.ForEach(c => c.UpdateFilePresenceStatus());
                    }
                }
                else
                {
                    FileNotPresent = !File.Exists(_filePath);
                }
            }
        }

        /// <inheritdoc />
        public override void CreateChildren()
        {
            //drive not accessible
            if (!_isDrive)
            {
                return;
            }

            // A scan already in progress is not restarted; a second call while busy does nothing.
            if (_backGround != null && !_backGround.IsBusy)
            {
                _backGround.RunWorkerAsync();
            }
        }

        /// <inheritdoc />
        public override void RemoveChildren()
        {
            if (_backGround != null)
            {
                // Cancellation is only requested; the worker stops at its next IsProcessCancelled
                // check, so it may still touch the list briefly.
                _backGround.CancelAsync();
            }

            RemoveChildrenInternal();

            IdleMethodManager.Queue(RefreshCurrentNode);
        }

        /// <summary>
        /// Clean all children nodes.
        /// </summary>
        private void RemoveChildrenInternal()
        {
            // Children are taken out one at a time under the lock and disposed outside it, so
            // disposal never holds the lock.
            while (_children != null && _children.Count > 0)
            {
                ITypeBrowserTreeItem child = null;
                lock (_childrenLockingObject)
                {
                    child = _children.FirstOrDefault();
                    if (child != null)
                    {
                        _children.Remove(child);
                    }
                }

                child?.Dispose();
            }
            // Empty at this point; this clear is a second pass over the same list.
            _children.Clear();
        }

        /// <inheritdoc />
        public override bool IsCDRom
        {
            get { return _isCDROM; }
        }

        /// <inheritdoc />
        public override void Dispose()
        {
            if (_backGround != null)
            {
                _backGround.DoWork -= OnDoWork;
                _backGround.RunWorkerCompleted -= OnTaskCompleted;
                // Handlers are removed before cancelling so a completing worker cannot call back
                // into a disposed node.
                _backGround.CancelAsync();
                _backGround.Dispose();
            }

            RemoveChildrenInternal();

            // Set last; running walks check this flag and stop descending into this node.
            _isDisposed = true;
        }

        /// <inheritdoc />
        public override void AddFilesToList(IList<object> fileList)
        {
            // Files are not collected from themselves; only folders gather their present files,
            // recursing into subfolders.
            if (!IsDirectory || _children == null)
            {
                return;
            }
            List<ITypeBrowserTreeItem> snapshot;
            lock (_childrenLockingObject)
            {
                snapshot = _children.ToList();
            }
            foreach (var node in snapshot)
            {
                if (node.IsDirectory)
                {
                    node.AddFilesToList(fileList);
                }
                else
                {
                    if (!node.FileNotPresent)
                    {
                        fileList.Add(node.FullPath);
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether the directory is accessible or not before createing the nodes.
        /// System.IO.File.GetAttributes used for accessibility check is consuming time.
        /// Initial readiness check is failing when perfomed using same thread.
        /// To set the node to proper state while initialisation again checking with
        /// 300 ms timeout.
        /// </summary>
        private void DriveAccessCheck()
        {
            // Drives go through the timed check because reading their attributes can stall, for
            // example on an empty optical drive.
            if (_isDrive)
            {
                CheckDirectoryAccess();
                return;
            }

            InitializeDriveFields();
        }

        /// <summary>
        /// Performs directory accessibility check asynchronously while setting the flag.
        /// </summary>
        private void CheckDirectoryAccess()
        {
            //Thread to limit accessibility time lime
            var signal = new AutoResetEvent(false);
            // The attribute read runs on a worker and whichever comes first, the read finishing or
            // the timer, releases the wait.
            var bw = new BackgroundWorker();
            bw.WorkerSupportsCancellation = true;
            bw.DoWork += (s, e) =>
            {
                DirectoryCheck();
                signal.Set();
            };
            bw.RunWorkerAsync();

            // One-shot timer: fires once after QUERY_TIMEOUT and never repeats.
            new Timer(o => { signal.Set(); }, null, QUERY_TIMEOUT, Timeout.Infinite);
            signal.WaitOne();
            // Still busy means the timer won; the drive is assumed to be a directory so it can
            // still be expanded and scanned.
            if (bw.IsBusy)
            {
                bw.CancelAsync();
                _isDirectory = true;
            }
        }

        /// <summary>
        /// Performs drive access and initializes fields.
        /// </summary>
        private void DirectoryCheck()
        {
            InitializeDriveFields();
        }

        /// <summary>
        /// Repopulates the child nodes of the current node.
        /// </summary>
        private void RefreshCurrentNode()
        {
            // Runs from the idle queue; ShowExpander is re-announced because the child count may
            // have changed.
            _store.RepopulateChildren(this);
            NotifyOfPropertyChange(() => ShowExpander);
        }

        /// <summary>
        /// Recursively process the node to populate all direct and indirect nodes.
        /// </summary>
        /// <param name="directoryNode">Current node that has to be processed.</param>
        /// <param name="targetDirectory">Target directory.</param>
        /// <param name="rootDirectory">Root node that persists till current branch is processed.</param>
        private void ProcessDirectory(TypeBrowserTreeItemModel directoryNode, string targetDirectory, TypeBrowserTreeItemModel rootDirectory)
        {
            // Checked before each directory and each entry so a cancelled or disposed drive stops
            // the whole recursive walk quickly.
            if (IsProcessCancelled(directoryNode, rootDirectory))
            {
                return;
            }

            //Somewhere 'C:\$Recycle.Bin' directory is returned in directory listing.
            //Trying to check whether inner directories are accessible or not without accessing the elements of the directory.
            if (directoryNode.IsDirectory && targetDirectory.ToUpperInvariant().Contains("$RECYCLE.BIN"))
            {
                var currentDirectory = new DirectoryInfo(targetDirectory);
                // A recycle bin directly under the drive root is skipped entirely; deeper matches
                // are still scanned.
                if (currentDirectory.Parent.Name.Equals(currentDirectory.Root.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }
            }

            //Loop through the directories
            try
            {
                if (directoryNode.IsDirectory || directoryNode.IsCDRom)
                {
                    string[] directories = Directory.GetDirectories(targetDirectory);
                    foreach (string directory in directories)
                    {
                        if (IsProcessCancelled(directoryNode, rootDirectory))
                        {
                            return;
                        }
                        // Child nodes are created as non-drives, so they read attributes
                        // synchronously and never get their own worker.
                        var childNode = new TypeBrowserTreeItemModel(directory, _store, false);
                        lock (directoryNode._childrenLockingObject)
                        {
                            directoryNode._children.Add(childNode);
                        }
                        childNode.Level = directoryNode.Level + 1;
                        // Recurses depth-first, passing the same root so the drive's cancellation
                        // reaches every level.
                        childNode.ProcessDirectory(childNode, directory, rootDirectory);
                        // Folders that end up with no matching files anywhere below are pruned, so
                        // only paths leading to wanted files remain.
                        if (childNode._children == null || childNode._children.Count == 0)
                        {
                            lock (directoryNode._childrenLockingObject)
                            {
                                directoryNode._children.Remove(childNode);
                            }
                            childNode.Dispose();
                        }
                    }

                    // Loop through the files of the match the file extension.
                    IEnumerable<string> files = GetFilesByExtensions(targetDirectory, _store.SearchExtensionTypes);
                    // Files come after subfolders, so each folder lists its folders first and its
                    // matching files last.
                    foreach (string file in files)
                    {
                        if (IsProcessCancelled(directoryNode, rootDirectory))
                        {
                            return;
                        }
                        lock (directoryNode._childrenLockingObject)
                        {
                            directoryNode._children.Add(new TypeBrowserTreeItemModel(file, _store, false));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Checks whether the node processing should be stopped or not.
        /// </summary>
        /// <param name="directoryNode">Current node.</param>
        /// <param name="rootDirectory">Root node.</param>
        /// <returns>TRUE - if current node is disposed or the worker threads are cancelled; FALSE otherwise.</returns>
        private static bool IsProcessCancelled(TypeBrowserTreeItemModel directoryNode, TypeBrowserTreeItemModel rootDirectory)
        {
            // True if either the current node or the drive root is disposed, null or asked to
            // cancel.
            if (directoryNode == null || directoryNode._isDisposed || (directoryNode._backGround != null && directoryNode._backGround.CancellationPending)
                || (rootDirectory == null || rootDirectory._isDisposed || (rootDirectory._backGround != null && rootDirectory._backGround.CancellationPending)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads only the files that match with the given list of extensions.
        /// </summary>
        /// <param name="targetDirectory">The directory for which files are to be loaded.</param>
        /// <param name="extensions">List of extensions.</param>
        /// <returns>List of files matching extensions.</returns>
        private IEnumerable<string> GetFilesByExtensions(string targetDirectory, string[] extensions)
        {
            if (extensions == null)
            {
                throw new ArgumentNullException("extensions");
            }
            IEnumerable<string> allFiles = Directory.EnumerateFiles(targetDirectory);
            // Extensions are matched exactly as Path.GetExtension returns them, including the dot,
            // and with the array's own comparison, so case must match.
            return allFiles.Where(f => extensions.Contains(Path.GetExtension(f)));
        }

        /// <summary>
        /// Will be called when the worker attched to the drive node is completed.
        /// </summary>
        /// <param name="sender">The worker object.</param>
        /// <param name="e">The Event arguments.</param>
        private void OnTaskCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after the scan ends, completed or cancelled: hides the spinner, offers refresh
            // and re-reads the drive's attributes.
            ShowRefreshButton = true;
            ShowProgressBar = false;
            DriveAccessCheck();
            NotifyOfPropertyChange(() => ShowExpander);
            IdleMethodManager.Queue(RefreshCurrentNode);
        }

        /// <summary>
        /// Will be called the worker attched to the drive node start executing.
        /// Method starts the creation of the nodes,
        /// </summary>
        /// <param name="sender">The worker object.</param>
        /// <param name="e">The Event arguments.</param>
        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread; the property notifications are raised from there.
            ShowRefreshButton = false;
            ShowProgressBar = true;
            NotifyOfPropertyChange(() => ShowExpander);
            //Load only if the root node is not populated already 
            if (_children.Count == 0)
            {
                //for C:\ drive performance enhancement loading Users and Public folder directories
                if (_isSystemDrive)
                {
                    var users = new TypeBrowserTreeItemModel(Path.Combine(_filePath, "Users"), _store, false);
                    lock (_childrenLockingObject)
                    {
                        // Cancellation is checked under the lock so nothing is added after
                        // RemoveChildren has started clearing.
                        if (!_backGround.CancellationPending)
                        {
                            _children.Add(users);
                        }
                        else
                        {
                            return;
                        }
                    }

                    #region process user folder
                    string userProfileDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    var userDirectoryNode = new TypeBrowserTreeItemModel(userProfileDirectory, _store, false);
                    lock (users._childrenLockingObject)
                    {
                        users._children.Add(userDirectoryNode);
                    }
                    ProcessDirectory(userDirectoryNode, userProfileDirectory, this);
                    if (userDirectoryNode._children == null || userDirectoryNode._children.Count == 0)
                    {
                        lock (users._childrenLockingObject)
                        {
                            users._children.Remove(userDirectoryNode);
                        }
                        userDirectoryNode.Dispose();
                    }
                    #endregion

                    #region process Public folder
                    string publicDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory);
                    // The public folder is taken as the parent of the common desktop folder.
                    string publicParent = Directory.GetParent(publicDirectory).FullName;
                    var publicDirectoryNode = new TypeBrowserTreeItemModel(publicParent, _store, false);
                    lock (users._childrenLockingObject)
                    {
                        users._children.Add(publicDirectoryNode);
                    }
                    ProcessDirectory(publicDirectoryNode, publicParent, this);
                    if (publicDirectoryNode._children == null || publicDirectoryNode._children.Count == 0)
                    {
                        lock (users._childrenLockingObject)
                        {
                            users._children.Remove(publicDirectoryNode);
                        }
                        publicDirectoryNode.Dispose();
                    }
                    #endregion

                    // The Users node is dropped if neither folder held any matching files.
                    if (users._children == null || users._children.Count == 0)
                    {
                        lock (_childrenLockingObject)
                        {
                            if (!_backGround.CancellationPending)
                            {
                                _children.Remove(users);
                            }
                            else
                            {
                                return;
                            }
                        }
                        users.Dispose();
                    }
                }
                else
                {
                    ProcessDirectory(this, _filePath, this);
                }
            }
        }

        /// <summary>
        /// Performs drive check and initializes the required fields.
        /// </summary>
        private void InitializeDriveFields()
        {
            //To avoid first chance debug exception while reading access type for file not exist by using GetAttributes.
            if (!string.IsNullOrWhiteSpace(_filePath))
            {
                try
                {
                    // Throws for inaccessible or missing paths; the catch leaves _isDirectory
                    // false except for optical drives.
                    _isDirectory = (File.GetAttributes(_filePath) & FileAttributes.Directory) == FileAttributes.Directory;
                }
                catch (Exception)
                {
                    if (IsCDRom)
                    {
                        // Checked against _isCDROM before it is set below, so on the first call
                        // this is only true when it was set earlier.
                        _isDirectory = true; //empty removable storage handling(no media present)
                    }
                }
            }

            //Adding CDROM to drive list 
            var driveModel = new DriveInfo(_filePath);
            if (driveModel.DriveType == DriveType.CDRom)
            {
                _isCDROM = true;
            }
        }
    }
}
