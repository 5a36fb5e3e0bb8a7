namespace Controls.ViewModels
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using Caliburn.Micro;
    using Foundation;
    using Foundation.Interfaces;
    using Utilities;

    /// <summary>
    /// view model for opening or removing a design file on the network
    /// </summary>
    public class NetworkFileViewModel : Screen, INetworkFileViewModel, IHandle<LoadVenueFileListFromNetworkResponse>, IHandle<LoadVenueFileFromNetworkResponse>
    {
        private const string LOAD_TEXT = "Select the design to load from the list below";

        private const string DELETE_TEXT = "Select the design to remove from the list below";

        /// <summary>
        /// Each poll sleeps this long on the calling thread, so the UI is blocked while a network
        /// load is waiting.
        /// </summary>
        private const int POLL_NETWORK_OP_COMPLETED_MS = 100;  // 0.1 second.

        /// <summary>
        /// Counted in polls, not milliseconds: 600 polls of 100 ms each is about 60 seconds before
        /// the user is asked whether to keep waiting.
        /// </summary>
        private const int ASK_USER_CONTINUE_WAITING_INTERVAL = 600; // 60 seconds.

        private bool _promptPassword = false;

        private bool _providePassword = false;

        private string _password;

        private readonly INetworkVenueCollector _networkVenueCollector;

        private readonly INetworkVenueFileReader _networkVenueReader;

        private readonly INetworkVenueFileDeleter _networkVenueDeleter;

        private readonly IVenueFile _venueFile;

        private readonly IAutoSave _autoSave;

        private readonly IPreferences _preferences;

        private readonly IEventAggregator _events;

        private bool _networkOPCompleted;

        /// <summary>
        /// -1 means no selection; DoOperation checks the index against the list bounds before using
        /// it.
        /// </summary>
        private int _selectedDesignFileIndex = -1;

        private BindableCollection<NetworkDesignFileInfo> _designFiles = new BindableCollection<NetworkDesignFileInfo>();

        private NetworkDesignFileInfo _selectedDesignFile;

        /// <summary>
        /// Keyed by design file name; each entry lists the backup copies of that design. Entries
        /// are consumed as backups are tried or deleted.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<NetworkDesignFileInfo>> _backupDesignFiles = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<NetworkDesignFileInfo>>();

        /// <summary>
        /// view model constructor
        /// </summary>
        /// <param name="networkVenueCollector">collect network venue file for reading availability</param>
        /// <param name="networkVenueReader">read network venue file</param>
        /// <param name="networkVenueDeleter">delete network venue file</param>
        /// <param name="venueFile">venue file object</param>
        /// <param name="autoSave">auto save</param>
        /// <param name="preferences">the necessary preferences</param>
        /// <param name="events">caliburn event aggregator - EventAggregator</param>  
        public NetworkFileViewModel(INetworkVenueCollector networkVenueCollector, INetworkVenueFileReader networkVenueReader, INetworkVenueFileDeleter networkVenueDeleter, IVenueFile venueFile, IAutoSave autoSave, IPreferences preferences, IEventAggregator events)
        {
            // Every dependency is required; the exception does not say which argument was null.
            if (networkVenueCollector == null || networkVenueReader == null || networkVenueDeleter == null || venueFile == null || autoSave == null || preferences == null || events == null)
            {
                throw new System.ArgumentNullException("NetworkFileViewModel constructor");
            }

            this._networkVenueCollector = networkVenueCollector;
            this._networkVenueReader = networkVenueReader;
            this._networkVenueDeleter = networkVenueDeleter;
            this._venueFile = venueFile;
            this._autoSave = autoSave;
            this._preferences = preferences;
            this._events = events;

            // Subscribing here means the two Handle methods receive the network responses for as
            // long as the aggregator holds this instance.
            _events.Subscribe(this);
        }

        /// <summary>
        /// Gets or sets the type of operation the ViewModel will perform.
        /// </summary>
        public NetworkFileOperation TypeOfOperation
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the value that indicates whether the venue file 
        /// being saved to the network or deleted from network is 
        /// protected by a password.
        /// </summary>
        public bool ProvidePassword
        {
            get
            {
                return this._providePassword;
            }

            set
            {
                this._providePassword = value;
            }
        }

        /// <summary>
        /// Gets or sets the value that indicates whether or not a password will be
        /// prompted from the user.
        /// </summary>
        public bool PromptPassword
        {
            get
            {
                return this._promptPassword;
            }

            set
            {
                this._promptPassword = value;
            }
        }

        /// <summary>
        /// Gets or sets the string that will be used as the password
        /// for the venue file being saved or deleted from network. 
        /// This is the value of the password if PromptPassword is false.
        /// </summary>
        public string Password
        {
            get
            {
                return this._password;
            }

            set
            {
                this._password = value;
            }
        }

        /// <summary>
        /// Gets the instruction text that will be provided to the user.
        /// </summary>
        public string GetDisplayText
        {
            get
            {
                if (TypeOfOperation == NetworkFileOperation.Delete)
                {
                    // The getter also sets the window title, so the title follows the operation
                    // only once this text has been read.
                    this.DisplayName = "Remove From Network";
                    return DELETE_TEXT;
                }
                else
                {
                    this.DisplayName = "Open From Network";
                    return LOAD_TEXT;
                }
            }
        }

        /// <summary>
        /// Gets the name to be used for the action based operation for the view.
        /// </summary>
        public string OperationName
        {
            get { return TypeOfOperation == NetworkFileOperation.Delete ? "Remove" : "Open"; }
        }

        public bool IsOperationAllowed
        {
            get { return SelectedDesignFile != null; }
        }

        /// <summary>
        /// Invokes (and by the Framework, is invoked) whenever the view
        /// is loaded and the viewmodel can start doing some action-y things
        /// </summary>
        /// <param name="view">the view object</param>
        protected override void OnViewLoaded(object view)
        {
            // Each time the view loads, the list starts empty with no selection, so no stale
            // entries show while a fresh search runs.
            this.DesignFiles = new BindableCollection<NetworkDesignFileInfo>();
            this.SelectedDesignFileIndex = -1;
            this.OnFindDesignOnNetwork();
        }

        /// <summary>
        /// Call to initiate the process of finding the users design on
        /// the network.
        /// </summary>
        public void OnFindDesignOnNetwork()
        {
            try
            {
                // Note that a LoadVenueFileListFromNetworkResponse event is the expected outcome. See this.Handle() for the event being handled.
                this._networkVenueCollector.LoadVenueFileListFromNetwork();
            }
            catch (System.Exception e)
            {
                ExceptionTracker.Send(e);
                EventLog.TeltaNexLog.Log(0, EventLog.logType.Warning, EventLog.logCategory.CategoryGeneral, EventLog.logPriority.High, System.DateTime.Now, "OnFindDesignOnNetwork", e.ToString());
            }
        }

        /// <summary>
        /// Action to perform for the operation.
        /// This is either to retrieve the 
        /// indicated file from the network or 
        /// to delete the indicated file from the
        /// network.
        /// </summary>
        public void DoOperation()
        {
            // If the index is out of range or no header is found, control falls through to
            // TryClose and the dialog closes without doing anything.
            if (this._selectedDesignFileIndex >= 0 && _selectedDesignFileIndex < DesignFiles.Count)
            {
                DesignFileNodeHeader header = null;
                if (this._networkVenueCollector.GetNodeHeader(DesignFiles[_selectedDesignFileIndex].Uniquer, out header))
                {
                    if (this.TypeOfOperation == NetworkFileOperation.Open)
                    {
                        LoadNetworkDesignFile(header);
                    }
                    else if (this.TypeOfOperation == NetworkFileOperation.Delete)
                    {
                        // The primary copy comes first, then every backup of the same name, so
                        // removing a design also removes its backups.
                        System.Collections.Generic.List<DesignFileNodeHeader> networkVenueFileNodeHeaders = new System.Collections.Generic.List<DesignFileNodeHeader>();
                        networkVenueFileNodeHeaders.Add(header);
                        // This also drops the name's entry from the backup map, so later loads of
                        // this name have no backups to fall back on.
                        System.Collections.Generic.List<DesignFileNodeHeader> backupVenueFileNodeHeaders = this.FindBackupFileNodeHeaders(DesignFiles[_selectedDesignFileIndex].Name);
                        networkVenueFileNodeHeaders.AddRange(backupVenueFileNodeHeaders);

                        bool try_refresh = false;
                        foreach (DesignFileNodeHeader networkVenueFileNodeHeader in networkVenueFileNodeHeaders)
                        {
                            // Using |= means every copy is attempted even after one succeeds; the
                            // list is refreshed if any delete reports true.
                            try_refresh |= this._networkVenueDeleter.DeleteVenueFileFromNetwork(networkVenueFileNodeHeader);
                        }

                        if (try_refresh)
                        {
                            this.OnFindDesignOnNetwork();
                        }

                        // The dialog stays open while designs remain to pick from. The count is
                        // read right after the refresh request, so it reflects the list as it is
                        // at that moment.
                        if (this.DesignFiles.Count > 0)
                        {
                            return;
                        }
                    }
                }
            }

            this.TryClose();
        }

        /// <summary>
        /// Gets or sets the list of design files retrieved from the network.
        /// These are files matching the search criteria out on the network.
        /// </summary>
        public BindableCollection<NetworkDesignFileInfo> DesignFiles
        {
            get
            {
                return this._designFiles;
            }

            set
            {
                if (this._designFiles == value)
                {
                    return;
                }

                this._designFiles = value;
                this.NotifyOfPropertyChange(() => this.DesignFiles);
            }
        }

        public NetworkDesignFileInfo SelectedDesignFile
        {
            get
            {
                return this._selectedDesignFile;
            }

            set
            {
                if (this._selectedDesignFile != value)
                {
                    this._selectedDesignFile = value;
                    this.NotifyOfPropertyChange(() => this.SelectedDesignFile);
                    this.NotifyOfPropertyChange(() => this.IsOperationAllowed);
                }
            }
        }

        /// <summary>
        /// Gets or sets the index of item selected in the files list
        /// </summary>
        public int SelectedDesignFileIndex
        {
            get
            {
                return this._selectedDesignFileIndex;
            }

            set
            {
                if (this._selectedDesignFileIndex != value)
                {
                    this._selectedDesignFileIndex = value;
                    this.NotifyOfPropertyChange(() => this.SelectedDesignFileIndex);
                }
            }
        }

        /// <summary>
        /// Receive a message with the list of files from the network collection operation.
        /// </summary>
        /// <param name="message">The LoadVenueFileListFromNetworkResponse message</param>
        public void Handle(LoadVenueFileListFromNetworkResponse message)
        {
            // A reply with designs but a null backup map is treated the same as an empty result,
            // and the list is cleared.
            if (message.DesignFiles != null && message.DesignFiles.Count > 0 && message.BackupDesignFiles != null)
            {
                BindableCollection<NetworkDesignFileInfo> networkDesignFiles = new BindableCollection<NetworkDesignFileInfo>();
                foreach (NetworkDesignFileInfo fileinfo in message.DesignFiles)
                {
                    networkDesignFiles.Add(fileinfo);
                }

                this.DesignFiles = networkDesignFiles;

                // The old map is replaced by the message's map, not merged with it.
                this._backupDesignFiles.Clear();
                this._backupDesignFiles = message.BackupDesignFiles;
            }
            else  // found no design from network, clear out the list
            {
                // The existing collection is cleared in place, so the bound view empties without a
                // property change.
                this.DesignFiles.Clear();
            }
        }

        /// <summary>
        /// Receive a message for the file retrieved from the network.
        /// </summary>
        /// <param name="message">The LoadVenueFileFromNetworkResponse message</param>
        public void Handle(LoadVenueFileFromNetworkResponse message)
        {
            // if we failed to fetch the design file just now, and there is a backup file 
            // for the original design file, then give it a try
            if ((message.DesignFile == null || message.DesignFileName == null) && !message.Canceled)
            {
                // A failed fetch first falls back to the next backup copy. That starts a new load,
                // and its result comes back through this same handler.
                if (!this.TryLoadFromBackupDesignFile())
                {
                    // Constructing the dialog shows it. The variable is not used.
                    Dialog<Utilities.Answer> notify = new Dialog<Answer>(DialogType.Warning, Answer.Ok, "Open From Device Network", "An error occured while opening venue file from Network", Answer.Ok);
                }
            }

            if (message.DesignFile != null)
            {
                string fileName = null;

                bool successful_load = false;

                if ((fileName = this.WriteNetworkVenueToLocalStorage(message)) != null)
                {
                    // Auto save stays suspended for the whole local load, so opening a design does
                    // not trigger a save of it.
                    using (SuspendAction ignore = new SuspendAction(SuspendAction.SuspendActionType.AutoSaveOps))
                    {
                        // Do not AutoSave an open if the file we just opened was part of this very same venue with the same version!
                        // If file to load is part of this venue but has a different version, resolve that the file's 
                        // more recent version has already been saved in the database.
                        if (this.IsBackupFilePresent())
                        {
                            using (SuspendAction ignore2 = new SuspendAction(SuspendAction.SuspendActionType.VenuePerturbation))
                            {
                                successful_load = this.TryLoadVenueFile(message, fileName);
                            }
                        }
                        else
                        {
                            successful_load = this.TryLoadVenueFile(message, fileName);
                        }
                    }
                }  // File retrieve okay

                //// successful!
                if (successful_load)
                {
                    return;
                }

                // If the local copy could not be written or loaded, the next backup is tried. Each
                // attempt removes that backup from the map, so the retries eventually run out.
                if (!successful_load && this.IsBackupFilePresent())
                {
                    if (!this.TryLoadFromBackupDesignFile())
                    {
                        Dialog<Utilities.Answer> notify = new Dialog<Answer>(DialogType.Warning, Answer.Ok, "Open From Device Network", "An error occured while opening venue file from Network", Answer.Ok);
                    }
                }
            }

            // Cancellation is reported whether or not a load or a fallback was attempted above.
            if (message.Canceled)
            {
                Dialog<Utilities.Answer> notify = new Dialog<Answer>(DialogType.Info, Answer.Ok, "Network File Load", "The file load operation was canceled.", Answer.Ok);
            }
        }

        private bool TryLoadVenueFile(LoadVenueFileFromNetworkResponse message, string pathName)
        {
            bool load_ok = false;
            if (this._venueFile.Load(pathName, true))
            {
                load_ok = true;
                // The loaded message is published only after a successful load, and it carries the
                // network name, not the temp path.
                this._events.Publish(new NetworkFileLoadedMessage { FileName = message.DesignFileName }, null);
            }

            return load_ok;
        }

        private bool IsBackupFilePresent()
        {
            // Assumes a design is selected; a null SelectedDesignFile would throw here.
            if (!string.IsNullOrWhiteSpace(this._selectedDesignFile.Name) &&
                    this._backupDesignFiles.ContainsKey(this._selectedDesignFile.Name))
            {
                System.Collections.Generic.List<NetworkDesignFileInfo> backupFileInfoCandidates = this._backupDesignFiles[this._selectedDesignFile.Name];
                return backupFileInfoCandidates.Count > 0;
            }
            else
            {
                return false;
            }
        }

        private bool TryLoadFromBackupDesignFile()
        {
            if (!string.IsNullOrWhiteSpace(this._selectedDesignFile.Name) &&
                                this._backupDesignFiles.ContainsKey(this._selectedDesignFile.Name))
            {
                System.Collections.Generic.List<NetworkDesignFileInfo> backupFileInfoCandidates = this._backupDesignFiles[this._selectedDesignFile.Name];
                if (backupFileInfoCandidates.Count > 0)
                {
                    // A backup held on a Contrio server is preferred; otherwise the first
                    // remaining candidate is used.
                    NetworkDesignFileInfo backupFileInfo = backupFileInfoCandidates.FirstOrDefault((NetworkDesignFileInfo d) => { return d.IsContrioServer; });  // find backup file by Contrio server in priority
                    if (backupFileInfo != null)
                    {
                        // The candidate is removed before its header is looked up. A backup with
                        // no header is still used up, and the method then returns false.
                        this._backupDesignFiles[this._selectedDesignFile.Name].Remove(backupFileInfo);
                        DesignFileNodeHeader nodeHeader = this.GetNodeHeader(backupFileInfo);

                        if (nodeHeader != null)
                        {
                            this.LoadNetworkDesignFile(nodeHeader);
                            return true;
                        }
                    }
                    else
                    {
                        NetworkDesignFileInfo backupFirstFile = backupFileInfoCandidates.FirstOrDefault();  // if no backup file from Contrio server, then just try the first file
                        if (backupFirstFile != null)
                        {
                            this._backupDesignFiles[this._selectedDesignFile.Name].Remove(backupFirstFile);
                            DesignFileNodeHeader nodeHeader = this.GetNodeHeader(backupFirstFile);
                            if (nodeHeader != null)
                            {
                                this.LoadNetworkDesignFile(nodeHeader);
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Call to initiate the network file load operation of the design
        /// who's file node header is passed in.
        /// </summary>
        /// <param name="nodeHeader">The file node header information for the design to load</param>
        private void LoadNetworkDesignFile(DesignFileNodeHeader nodeHeader)
        {
            // The flag is reset before the load starts, so a completion signalled by an earlier
            // load cannot end this wait early.
            this._networkOPCompleted = false;
            this._networkVenueReader.CompletionNotification = () =>
            {
                this._networkOPCompleted = true;
            };

            // Note that a LoadVenueFileFromNetworkResponse event is the expected outcome. See this.Handle() for the event being handled.
            this._networkVenueReader.LoadVenueFileFromNetwork(nodeHeader);
            
            using (DisablingWindowWaitCursor cursorChange = new DisablingWindowWaitCursor(this._events))
            {
                int pulse = 0;
                // This loop blocks the calling thread until the reader's completion callback sets
                // the flag.
                while (!this._networkOPCompleted)
                {
                    Thread.Sleep(POLL_NETWORK_OP_COMPLETED_MS);

                    // For example, after 600 polls (about 60 s) the user is asked. Answering Yes
                    // resets the count and waits another 60 s.
                    if (++pulse >= ASK_USER_CONTINUE_WAITING_INTERVAL)
                    {
                        Dialog<Answer> lengthy_response = new Dialog<Answer>(DialogType.Question, Answer.No, "Network File Load", "The file load operation is taking a long time. Continue to wait?" + Environment.NewLine + "Answer \"No\" to cancel the network file load.", Answer.No, Answer.Yes);

                        if (lengthy_response.GivenResponse == Answer.No)
                        {
                            // The load may finish while the question is open; in that case nothing
                            // is cancelled.
                            if (this._networkOPCompleted)
                            {
                                break;
                            }

                            this._networkVenueReader.CancelLoadVenueFileFromNetwork();
                            break;
                        }
                        else
                        {
                            pulse = 0;
                        }
                    }
                }
            }
        }

        private System.Collections.Generic.List<DesignFileNodeHeader> FindBackupFileNodeHeaders(string fileName)
        {
            System.Collections.Generic.List<DesignFileNodeHeader> backUpFileNodeHeaders = new System.Collections.Generic.List<DesignFileNodeHeader>();
            if (this._backupDesignFiles.ContainsKey(fileName))
            {
                foreach (NetworkDesignFileInfo backupFileInfo in this._backupDesignFiles[fileName])
                {
                    DesignFileNodeHeader header = null;
                    // Backups whose header cannot be found are silently left out.
                    this._networkVenueCollector.GetNodeHeader(backupFileInfo.Uniquer, out header);
                    if (header != null)
                    {
                        backUpFileNodeHeaders.Add(header);
                    }
                }
                this._backupDesignFiles.Remove(fileName);
            }
            return backUpFileNodeHeaders;
        }

        private DesignFileNodeHeader GetNodeHeader(NetworkDesignFileInfo fileInfo)
        {
            DesignFileNodeHeader deleteTargetNodeHeader = null;
            this._networkVenueCollector.GetNodeHeader(fileInfo.Uniquer, out deleteTargetNodeHeader);
            return deleteTargetNodeHeader;
        }

        private string WriteNetworkVenueToLocalStorage(LoadVenueFileFromNetworkResponse message)
        {
            try
            {
                // A new temp file is created on each load and is not removed here.
                string fileName = Path.GetTempFileName();

                // Warning - file may be really big.
                using (FileStream fileWriteStream = System.IO.File.Create(fileName))
                {
                    // The stream is rewound before copying, since its position may not be at the
                    // start. It is disposed after copying, so the message stream cannot be read
                    // again.
                    message.DesignFile.Seek(0, SeekOrigin.Begin);
                    message.DesignFile.CopyTo(fileWriteStream);
                    message.DesignFile.Dispose();
                }
                return fileName;
            }
            catch (Exception e)
            {
                Dialog<Utilities.Answer> whatever = new Dialog<Answer>(DialogType.Warning, "WriteNetworkVenueToLocalStorage", e.ToString(), Answer.Ok);
                // Null tells the caller the local copy failed, and the caller then moves on to
                // backups.
                return null;
            }
        }
    }
}
