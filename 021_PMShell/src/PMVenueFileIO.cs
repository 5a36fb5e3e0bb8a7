/*
 * Loads, saves and resets a venue file and the in-memory model it describes. Write checks the
 * target, may warn about a version mismatch, then writes every section into a temporary file under
 * a lock and moves that file over the target only when all steps succeeded. Read suspends editing
 * activity, clears all data, rejects any file whose header version is not 4, and reads the
 * sections in a fixed order. The read then queues the saved windows to reopen and publishes load
 * and session events. The two paths share the first window set in _openedWindows, the venue
 * surface taken from Items, and the rule engine timer, which is restarted whenever rule statements
 * are replaced.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using Caliburn.Micro;
using Controls;
using EventLog;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Foundation.Interfaces.Panels;
using TELTANEX.VALRIBEX.Components;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Controls.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.AVB;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Utilities;
using Utilities.ViewModels;
using Venue.ViewModels;
using PMComponents.Interfaces;
using PMComponents.ViewModels;
using PMAccessControl;

namespace PMShell
{
    public class PMVenueFileIO : IVenueFileIO
    {
        #region Constructor

        /// <summary>
        /// Only some of these services are stored in fields; the rest are only passed to the guard
        /// check. Construction also subscribes to the event aggregator and to the reaper, and
        /// creates the first window set.
        /// </summary>
        public PMVenueFileIO(IVenuePresetRecall venueRecall, IRuleEngine ruleEngine,
            ISupportSchedulerIO schedulerIO,
            INodeAggregator nodeAggregator, IVenueModel venueModel, IWindowGovernor windowGovernor,
            IEventAggregator events, IVenueViewModelFactory venueViewModelFactory,
            ProductInfoCollection productInfoCollection, INodeCollectionFactory nodeCollectionFactory,
            IProductFactory productFactory, INavigationElement navigationElement,
            IControlPanelFactory panelFactory, IPanelDesignerFactory panelDesignerFactory,
            ICustomPanelGallery customPanelGallery, ISurfaceFactory surfaceFactory,
            IMasterPanelGalleryViewModel masterPanelGallery, IHaveDefaultState haveDefaultState,
            IFileFactory fileFactory, ITimeZoneSettings timeZoneInfo, IFileVersionSettings fileVersionInfo,
            IGeneralVenueOptions generalOptions, Venue.ISelfHealingVenueOptions selfHealingOptions,
            Venue.IAudioVenueOptions audioOptions, IRoomColorSettings roomColorSettings,
            IBLULinkBusManager bluLinkBusManager, IPresetConfigurationViewModel presetVM,
            IGrimReaper grimReaper, IExplorer explorer, INetworkPreferences preferences,
            IFunctionStateVariableFactory fsvFactory, ICrownFunctionSVStore crownFsvStore,
            IFileLoadNotifier fileLoadNotifier, ILogEvents logEvents,
            INonHiQNetAVBTalkerStreamManager nonHiQnetAVBManager,
            ICombinableRoomManager combinableRoomManager, IPartitionManager partitionManager,
            IRoomConfigManager roomConfigManager, IRoomGroupsToPOMappingStore roomGroupsToPOMappingStore,
            IGlobalContextTracker globalContextTracker, ISpeakerTuningMediator speakerTuningMediator,
            PMComponents.Interfaces.IEQTuningPanelViewModel eqTuningPanelViewModel)
        {
            // Passes the listed dependencies to GuardClause.Confirm together with the failure
            // message. The EQ tuning panel view model is stored below but is not in this list.
            GuardClause.Confirm("VenueFileIO constructor failed.",
                venueRecall, ruleEngine, schedulerIO, nodeAggregator,
                venueModel, windowGovernor, events, venueViewModelFactory, productInfoCollection,
                nodeCollectionFactory, productFactory, navigationElement, panelFactory,
                panelDesignerFactory, customPanelGallery, surfaceFactory, masterPanelGallery,
                haveDefaultState, fileFactory, timeZoneInfo, fileVersionInfo, generalOptions, selfHealingOptions,
                audioOptions, roomColorSettings, bluLinkBusManager,
                presetVM, grimReaper, explorer, preferences, fsvFactory, crownFsvStore, fileLoadNotifier,
                logEvents, nonHiQnetAVBManager, combinableRoomManager, partitionManager, roomConfigManager,
                roomGroupsToPOMappingStore, globalContextTracker, speakerTuningMediator);

            _venueRecall = venueRecall;
            _ruleEngine = ruleEngine;
            _nodeAggregator = nodeAggregator;
            _windowGovernor = windowGovernor;
            _events = events;
            _events.Subscribe(this);
            _navigationElement = navigationElement;
            _panelFactory = panelFactory;
            _customPanelGallery = customPanelGallery;
            _masterPanelGallery = masterPanelGallery;
            _haveDefaultState = haveDefaultState;
            _fileFactory = fileFactory;
            _timeZoneInfo = timeZoneInfo;
            _fileVersionInfo = fileVersionInfo;
            _generalOptions = generalOptions;
            _selfHealingOptions = selfHealingOptions;
            _audioOptions = audioOptions;
            _roomColorSettings = roomColorSettings;
            _bluLinkBusManager = bluLinkBusManager;
            _presetVM = presetVM;
            _preferences = preferences;
            _fsvFactory = fsvFactory;
            _crownFsvStore = crownFsvStore;
            _fileLoadNotifier = fileLoadNotifier;
            _logEvents = logEvents;
            _nonHiQnetAVBManager = nonHiQnetAVBManager;
            _combinableRoomManager = combinableRoomManager;
            _partitionManager = partitionManager;
            _roomConfigManager = roomConfigManager;
            _roomGroupsToPOMappingStore = roomGroupsToPOMappingStore;
            _globalContextTracker = globalContextTracker;
            _speakerTuningMediator = speakerTuningMediator;

            _eqTuningPanelViewModel = eqTuningPanelViewModel;

            // On reaping, ReapFileIO clears the rule engine.
            grimReaper.SubscribeForFuneralInvitation(this, ReapFileIO);

            // SaveWindowSet and GetVenueEntryCount read _openedWindows, so it must hold at least
            // one set before the first save.
            InitOpenedWindows();
        }

        /// <summary>
        /// Resets the opened windows to a single, empty window set.
        /// </summary>
        private void InitOpenedWindows()
        {
            // Reuses the existing list when there is one, so every holder of the reference sees
            // the reset.
            if (_openedWindows == null)
                _openedWindows = new List<FormStateCollection>();
            else
                _openedWindows.Clear();

            // After this call the list holds exactly one empty set, named "Window Set 1".
            _openedWindows.Add(new FormStateCollection(string.Format("Window Set {0}", 1)));
        }

        #endregion

        #region Properties

        /// <summary>
        /// Write records the name here before saving, so the property holds the new name whatever
        /// the outcome. ClearAllData sets it to empty.
        /// </summary>
        public string CurrentVenueFileName
        {
            get { return _currentVenueFileName; }
            set { _currentVenueFileName = value; }
        }

        /// <summary>
        /// ReadVenueFile and ClearAllData take the venue surface from the first IPMVenueViewModel
        /// in this collection. GetVenueEntryCount counts the IVenueViewModel items, and Write saves
        /// the IVenueViewInfo items as venue views.
        /// </summary>
        public IObservableCollection<IScreen> Items
        {
            get { return _model; }
            set { _model = value; }
        }

        public bool IsReading
        {
            // True only between the start of ReadVenueFile and its finally block, where the
            // notifier flag is set and then cleared.
            get { return _fileLoadNotifier.IsFileLoading; }
        }

        #endregion

        #region Private Variables

        /// <summary>
        /// Tick period, in milliseconds, of the rule engine timer created by RuleEngineStart.
        /// </summary>
        private const int TimerInterval = 1000;   // 1 second
        /// <summary>
        /// Milliseconds WriteVenueFile waits for _lock before giving up and returning Cancelled.
        /// </summary>
        private const int LockTimeout = 3000;
        private readonly IVenuePresetRecall _venueRecall;
        private readonly IRuleEngine _ruleEngine;
        private readonly INodeAggregator _nodeAggregator;
        private readonly IWindowGovernor _windowGovernor;
        private readonly IEventAggregator _events;
        private readonly INavigationElement _navigationElement;
        private readonly IControlPanelFactory _panelFactory;
        private readonly ICustomPanelGallery _customPanelGallery;
        private readonly IMasterPanelGalleryViewModel _masterPanelGallery;
        private readonly IHaveDefaultState _haveDefaultState;
        private readonly IFileFactory _fileFactory;
        private readonly ITimeZoneSettings _timeZoneInfo;
        private readonly IFileVersionSettings _fileVersionInfo;
        private readonly IGeneralVenueOptions _generalOptions;
        private readonly Venue.ISelfHealingVenueOptions _selfHealingOptions;
        private readonly Venue.IAudioVenueOptions _audioOptions;
        private readonly IRoomColorSettings _roomColorSettings;
        private readonly IBLULinkBusManager _bluLinkBusManager;
        private readonly IPresetConfigurationViewModel _presetVM;
        private readonly INetworkPreferences _preferences;
        private readonly IFunctionStateVariableFactory _fsvFactory;
        private readonly ICrownFunctionSVStore _crownFsvStore;
        private readonly IFileLoadNotifier _fileLoadNotifier;
        private readonly ILogEvents _logEvents;
        private readonly INonHiQNetAVBTalkerStreamManager _nonHiQnetAVBManager;
        private readonly ICombinableRoomManager _combinableRoomManager;
        private readonly IPartitionManager _partitionManager;
        private readonly IRoomConfigManager _roomConfigManager;
        private readonly IRoomGroupsToPOMappingStore _roomGroupsToPOMappingStore;
        private readonly IGlobalContextTracker _globalContextTracker;
        private readonly PMComponents.Interfaces.IEQTuningPanelViewModel _eqTuningPanelViewModel;
        private readonly ISpeakerTuningMediator _speakerTuningMediator;

        private string _currentVenueFileName;
        /// <summary>
        /// Set by ReadVenueFile and ClearAllData from Items. It may be null when Items holds no
        /// IPMVenueViewModel.
        /// </summary>
        private IPMVenueViewModel _venueSurface;
        /// <summary>
        /// Either null or a single running timer. RuleEngineStart and RuleEngineSuspend keep it
        /// that way by always tearing down the old timer before creating a new one.
        /// </summary>
        private System.Windows.Forms.Timer _rulesEngineTimer;
        /// <summary>
        /// Only the set at index 0 is captured by SaveWindowSet and reopened by LoadWindowSet.
        /// </summary>
        private List<FormStateCollection> _openedWindows;
        /// <summary>
        /// The writer of the current or most recent save. It is kept in a field so that
        /// CancelWritingAndDeleteFile can close it.
        /// </summary>
        private PMVenueFileWriter _venueWriter;
        private string _venueTempFileName;
        private IObservableCollection<IScreen> _model;
        /// <summary>
        /// Serializes saves. A second WriteVenueFile that cannot get this lock within LockTimeout
        /// gives up.
        /// </summary>
        private readonly object _lock = new object();

        #endregion
        #region Interface Implementation

        /// <summary>
        /// Reads the venue file with the given file name.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="loadingTemplate">if set to <c>true</c> a template is being loaded.</param>
        /// <returns>The result of the read operation.</returns>
        public FileOperationResult Read(string fileName, bool loadingTemplate)
        {
            // The using scopes below stay active for the whole read and are disposed in reverse
            // order afterwards. Loading, undo, selection, refresh, property grid and batch
            // activity therefore stay suspended until the model is fully built.
            FileOperationResult result;
            using (new SuspendAction(SuspendAction.SuspendActionType.FileLoading))
            using (new DisablingWindowWaitCursor(_events))
            using (DeserializationGlobalService.SetCoordinator(new DeserializationCoordinator(false)))
            using (new SuspendAction(SuspendAction.SuspendActionType.UndoSuspended))
            using (new SuspendAction(SuspendAction.SuspendActionType.SelectionSuspended))
            using (new VERefreshSuspendAction(true))
            using (new PropertyGridSuspendAction())
            using (new BatchProcessingSuspendAction(SuspendAction.SuspendActionType.FileLoadBatchProcessing))
            {
                // Always reads as a normal file load, not an import or command-line load.
                result = ReadVenueFile(fileName, false, SyncReasonType.FileLoad, FileLoadReasonSubtype.FileLoad, false);
                // Cancelled results, such as an unsupported version or a refused access-control
                // read, also take this branch, along with Failure.
                if (result != FileOperationResult.Success)
                {
                    // _venueSurface was set at the start of ReadVenueFile. The surface is put back
                    // to its default state because the read cleared it without restoring defaults.
                    _venueSurface.RevertToDefault();
                }
            }
            return result;
        }

        public FileOperationResult Write( String fileName, bool logExceptionsAsErrors = true )
        {
            FileOperationResult returnVal;
            // Shows a wait cursor only for the duration of the save.
            using(new WaitCursor())
            {
                CurrentVenueFileName = fileName;
                returnVal = WriteVenueFile( fileName, logExceptionsAsErrors );
            }
            return returnVal;
        }
        
        public void CancelAutoSaveAndDeleteFile()
        {
        }

        /// <summary>
        /// Closes the active writer and then deletes the temp file it was writing to.
        /// </summary>
        public void CancelWritingAndDeleteFile()
        {
            // Closes the writer created by the most recent WriteVenueFile.
            _venueWriter.Close();

            // _venueTempFileName is the temporary path that WriteVenueFile recorded when it
            // created that writer.
            if (File.Exists(_venueTempFileName))
            {
                File.Delete(_venueTempFileName);
            }
        }
        /// <summary>
        /// Gives the writer an entry count for the file: a fixed base of 20 plus device
        /// collections, venue devices, master panels, custom panels, venue view models and window
        /// sets. For example, 5 collections, 12 devices, 2 master panels, 3 custom panels, 1 venue
        /// view and 1 window set give 20+5+12+2+3+1+1 = 44.
        /// </summary>
        public int GetVenueEntryCount()
        {
            int count =
                20
                // We use the devices (nodeAggregator) but also all leaf nodes on the group tree
                + _nodeAggregator.CollectionCount + _nodeAggregator.VenueDeviceCount
                + _masterPanelGallery.MasterPanelGallery.Count
                + _customPanelGallery.Panels.Count
                + Items.OfType<IVenueViewModel>().Count()
                + _openedWindows.Count;

            return count;
        }

        #endregion

        #region Private Methods

        private FileOperationResult WriteVenueFile(string venueFileName, bool logExceptionsAsErrors)
        {
            bool fileIsLocked = false;

            // CheckOutput decides whether the path can be written and reports through fileIsLocked
            // whether it is locked. A locked file fails only when FileInUseElsewhere also reports
            // true.
            if (!FileHelper.CheckOutput(venueFileName, ref fileIsLocked))
            {
                return FileOperationResult.Failure;
            }
            else if (fileIsLocked && FileHelper.FileInUseElsewhere(venueFileName))
            {
                return FileOperationResult.Failure;
            }

            // if a version prior to this app was used for currentVenueFilename, Notify that this app
            // cannot open this file without corruption
            if (Foundation.ApplicationState.IsPerformanceManager && !IsCurrentVenueFileVersion(venueFileName))
            {
                // Shown only in Performance Manager mode, and only when the target exists and its
                // header is not version 4 or cannot be read. A missing target counts as current,
                // so new files never prompt.
                WPFMessageBoxResult result = WPFMessageBox.Show(
                    "Save Venue File",
                    "The chosen file was not created with this version of " + TeltaNexStrings.APP_NAME + "." + Environment.NewLine +
                    " Overwriting will make it unable to open from a previous version." + Environment.NewLine +
                    "Continue with save?",
                    WPFMessageBoxButtons.YesNo,
                    WPFMessageBoxImage.Warning);

                // Answering No returns before any temporary file is created or any lock is taken.
                if (result == WPFMessageBoxResult.No)
                {
                    return FileOperationResult.Cancelled;
                }
            }

            var container = this;
            // GetTempFileName creates an empty file on disk. All writing goes there, so the target
            // is untouched until the final move.
            string tempfile = Path.GetTempFileName();
            // Every early return from here on leaves the temp file created by GetTempFileName on
            // disk, because the delete below only runs when the lock is held and a writer exists.
            if (!UserObjectInterop.HaveAvailableUserResources())
                return FileOperationResult.Failure;


            FileOperationResult writerResult = FileOperationResult.Unknown;
            bool gotLock = false;

            try
            {
                // Idle methods are paused while writing; the flag is cleared again in the
                // finally by the save that holds the lock.
                IdleMethodManager.Pause = true;

                // The three-argument TryEnter sets gotLock to true only if the lock was taken. The
                // finally block uses that flag to decide whether to close, move and release.
                Monitor.TryEnter(_lock, LockTimeout, ref gotLock);
                if (!gotLock)
                {
                    return FileOperationResult.Cancelled;
                }

                // The count is taken while holding the lock and before any section is written, so
                // it matches the model that is about to be saved.
                int venueEntryCount = container.GetVenueEntryCount();
                // The factory result is cast to PMVenueFileWriter. Every later step calls it
                // directly.
                _venueWriter = _fileFactory.CreateFileWriter(tempfile, venueEntryCount) as PMVenueFileWriter;
                // Recorded so that CancelWritingAndDeleteFile can delete this temporary file.
                _venueTempFileName = tempfile;

                #region Write File

                // The header comes first. ReadVenueFileHeader reads the first 12 bytes of a file
                // to get the version.
                _venueWriter.WriteVenueHeader();

                _venueWriter.WriteVenueRecalls();

                _venueWriter.WriteAccessControl();

                _venueWriter.WriteLogicStatements(_ruleEngine.RuleStatements);

                // The same node collection list feeds both the device groups and the bandpass
                // associations below.
                List<NodeCollection> nodecolls = NodeCollectionManager.Instance.GetNodeCollectionList();

                _venueWriter.WriteDeviceGroups(nodecolls);

                _venueWriter.WriteDevices();

                _venueWriter.WriteBandpassAssociations(nodecolls);
                // Each resource check between panel sections can end the save as Failure. The
                // finally block then still closes and releases the writer, but it moves nothing
                // over the target.
                if (!UserObjectInterop.HaveAvailableUserResources())
                    return FileOperationResult.Failure;

                var customPanels = _customPanelGallery.Panels.Select(p => p.Text);
                var customPanelList = customPanels.ToList();
                _venueWriter.WriteCustomControlPanels(customPanelList);
                // The list is reused for master panels, so it is emptied here first. This way the
                // master section contains only master panel names.
                customPanelList.Clear();
                if (!UserObjectInterop.HaveAvailableUserResources())
                    return FileOperationResult.Failure;

                var masterPanels = _masterPanelGallery.MasterPanelGallery.Select(p => p.Text);
                customPanelList.AddRange(masterPanels);
                _venueWriter.WriteMasterControlPanels(customPanelList);
                if (!UserObjectInterop.HaveAvailableUserResources())
                    return FileOperationResult.Failure;

                _venueWriter.WriteImageLibrarianCB(null, null, null);
                if (!UserObjectInterop.HaveAvailableUserResources())
                    return FileOperationResult.Failure;

                /// Save the open windows so they will be re-opened

                SaveWindowSet();
                // SaveWindowSet has just replaced set 0 with the current pane layout, so the file
                // records the windows open at save time.
                _venueWriter.WriteOpenedWindows(_openedWindows);

                var tree = Items.OfType<IVenueViewInfo>().ToList();
                _venueWriter.WriteVenueViews(tree);

                _venueWriter.WriteVenueModel(null);

                _venueWriter.WriteVenueInfoStore();

                _venueWriter.WriteLinks();

                _venueWriter.WriteVenuePreferences(_timeZoneInfo, _fileVersionInfo, _generalOptions, _selfHealingOptions, _audioOptions, _roomColorSettings);

                _venueWriter.WriteBLULinkBus(_bluLinkBusManager);

                _venueWriter.WritePresets(_presetVM);

                _venueWriter.WriteVenueNode(_fsvFactory);

                _venueWriter.WriteCrownFsvStore(_crownFsvStore);

                _venueWriter.WriteAVBStreams();

                _venueWriter.WriteRoomCombine(_combinableRoomManager, _partitionManager, _roomGroupsToPOMappingStore, _roomConfigManager);

                _venueWriter.WriteNonHiQnetAVBManager(_nonHiQnetAVBManager);

                _venueWriter.WriteEQMapping();

                _venueWriter.WriteVenueGroups();

                _venueWriter.WriteUserGroups();

                _venueWriter.WriteRackTemplates();

                _venueWriter.WriteGenericSpeakerManager();

                // Success is set only after every section was written. Any exception before this
                // point leaves Failure, or Unknown if it escapes the catches.
                writerResult = FileOperationResult.Success;
            }
                #endregion
            #region Catch and save exceptions if required
            catch (IOException exp)
            {
                // With logExceptionsAsErrors false, exceptions are not reported or logged, but the
                // result is still Failure.
                if (logExceptionsAsErrors)
                {
                    ExceptionTracker.Send(exp);
                    LogFileException("An IO exception is thrown while writing to the file", exp);
                }
                writerResult = FileOperationResult.Failure;
            }
            catch (Exception exp)
            {
                if (logExceptionsAsErrors)
                {
                    ExceptionTracker.Send(exp);
                    LogFileException("An exception is thrown while writing to the file ", exp);
                }
                writerResult = FileOperationResult.Failure;
            }
            #endregion
            finally
            {
                // Closing, releasing and moving happen only when this call holds the lock and a
                // writer was created.
                if (gotLock && _venueWriter != null)
                {
                    try
                    {
                        // A Close that returns false also counts as a failed save, even when every
                        // section was written.
                        if (!_venueWriter.Close())
                            writerResult = FileOperationResult.Failure;

                        _fileFactory.Release(_venueWriter);

                        if (writerResult == FileOperationResult.Success)
                        {
                            /// we can only move the temporary file to the original file if the write was successful
                            try
                            {
                                // Replaces the target only after a successful write and close, so
                                // a failed save leaves the previous file intact.
                                FileHelper.MoveTemporaryFileToOriginal(tempfile, venueFileName);
                            }
                            catch (Exception ex)
                            {
                                if (logExceptionsAsErrors)
                                {
                                    ExceptionTracker.Send(ex);
                                    LogFileException("Save File Failed - ", ex);
                                }
                                writerResult = FileOperationResult.Failure;
                            }

                        }

                        // After a successful move the temporary path normally no longer exists.
                        // File.Delete does not throw for a missing file, so this also covers the
                        // failure path.
                        File.Delete(tempfile);
                    }
                    catch (Exception exp)
                    {
                        if (logExceptionsAsErrors)
                        {
                            ExceptionTracker.Send(exp);
                            LogFileException("Cannot close file ", exp);
                        }
                        writerResult = FileOperationResult.Failure;
                    }
                }

                // The lock and the idle pause are released by the save that holds the lock,
                // whether or not a writer was created.
                if (gotLock)
                {
                    // Releases the lock only when this call took it. The idle pause is lifted at
                    // the same point.
                    Monitor.Exit(_lock);

                    IdleMethodManager.Pause = false;
                }
            }

            // Success only when every section was written, the writer closed cleanly and the move
            // succeeded. Otherwise Failure, Cancelled or Unknown.
            return writerResult;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Gets the form state collection.
        /// </summary>
        /// <returns></returns>
        public FormStateCollection GetFormStateCollection()
        {
            // Named "invalid" here. SaveWindowSet replaces the name with that of the window set it
            // overwrites.
            var collection = new FormStateCollection("invalid");

            // Panes are visited in their visible navigation order, so the saved states keep that
            // order when they are reopened.
            foreach (var pane in _windowGovernor.GetPanesInVisisbleOrder(Infragistics.Windows.DockManager.PaneNavigationOrder.VisibleOrder))
            {
                bool loadinDesigner = false;
                var form = pane.DataContext as IFormPane;

                // A ControlPanelForm host is saved as its menu form and flagged to reopen in the
                // designer.
                var host = pane.DataContext as ControlPanelForm;
                if (host != null)
                {
                    form = host.MenuForm as IFormPane;
                    loadinDesigner = true;
                }
                // Panes that are not form panes, or whose Form is null, are skipped and not saved.
                if (form != null)
                    if (form.Form != null)
                    {
                        var state = new FormState(form.FormId, form.FormType)
                        {
                            LoadInDesigner = loadinDesigner
                        };

                        var windowsForm = form as System.Windows.Forms.Form;

                        if (windowsForm != null) // When a windows form window is floated, the WPF frame has absolute control
                        {
                            state.WindowState = windowsForm.WindowState;
                            // A minimized Windows Forms window saves its restore location, so that
                            // it later reopens at its normal position rather than the minimized
                            // one.
                            state.Location = windowsForm.WindowState == FormWindowState.Minimized
                                                 ? windowsForm.RestoreBounds.Location
                                                 : form.Location;
                        }
                        else
                        {
                            state.Location = form.Location;
                        }

                        state.IsFloating = form.IsFloating;
                        state.IsRecyclePoint = form.IsRecycable;

                        collection.Add(state);
                    }
            }
            return collection;
        }

        #region Read File

        /// <summary>
        /// Reads the venue file.
        /// </summary>
        /// <param name="venueFileName">Name of the venue file.</param>
        /// <param name="isImport">if set to <c>true</c> [is import].</param>
        /// <param name="syncReason">The sync reason.</param>
        /// <param name="fileLoadReason">The file load reason.</param>
        /// <returns></returns>
        private FileOperationResult ReadVenueFile(string venueFileName, bool isImport = false,
                SyncReasonType syncReason = SyncReasonType.FileLoad, FileLoadReasonSubtype fileLoadReason =
            FileLoadReasonSubtype.FileLoad, bool isCommandLine = false)
        {
            // Sets the flag that IsReading reports. The finally block clears it on every exit
            // path.
            _fileLoadNotifier.IsFileLoading = true;
            _venueSurface = Items.OfType<IPMVenueViewModel>().FirstOrDefault();
            NodeCollectionManager.Instance.LoadingXML = true;

            FileOperationResult returnValue = FileOperationResult.Success;
            PMVenueFileReader fileReader = null;
            try
            {
                using (_globalContextTracker.DeclareContext<IFileLoadContext>(new FileLoadContext()))
                {
                    // Clears all data without restoring surface defaults, because the file is
                    // about to populate the surface.
                    InitReadOperation();

                    fileReader = _fileFactory.CreateFileReader(venueFileName, _venueSurface) as PMVenueFileReader;

                    // The version is checked right after the reader is created. Only a
                    // loadingVersion of exactly 4 continues: lower and higher values both show a
                    // message and cancel.
                    if (Utilities.PMVenueFileHeader.loadingVersion < 4f)
                    {
                        string message = string.Format("The performance file {0} cannot be opened because it was created with a legacy version of " + TeltaNexStrings.APP_NAME + ".",
                            venueFileName);
                        WPFMessageBox.Show("File Open", message, WPFMessageBoxButtons.OK, WPFMessageBoxImage.Information);
                        return FileOperationResult.Cancelled;
                    }
                    else if (Utilities.PMVenueFileHeader.loadingVersion > 4f)
                    {
                        string message = string.Format("The performance file {0} cannot be opened because it was created with a more recent version of " + TeltaNexStrings.APP_NAME + ".",
                            venueFileName);
                        WPFMessageBox.Show("File Open", message, WPFMessageBoxButtons.OK, WPFMessageBoxImage.Information);
                        return FileOperationResult.Cancelled;
                    }


                    // Access needs to be read always as users/groups are stored at the file level, not at session level.
                    if (!fileReader.ReadAccessControl())
                    {
                        // If access control cannot be read, the load stops before any devices or
                        // panels are read.
                        return FileOperationResult.Cancelled;
                    }
                    fileReader.ReadImageLibrarian(isImport);
                    fileReader.ReadBLULinkBus(_bluLinkBusManager);
                    fileReader.ReadPresets(_presetVM);
                    fileReader.ReadRackTemplates();
                    fileReader.ReadGenericSpeakerManager();

                    IList<IVenueObject> rootCollection = new List<IVenueObject>();

                    // Devices and device groups are read while block actions and link updates are
                    // suspended. ReadDeviceGroups fills rootCollection, which is checked after the
                    // venue model is read.
                    using (var disRunBlockActions = new SuspendAction(SuspendAction.SuspendActionType.RunBlockActionsSuspended))
                    using (var disUpdtLinkActions = new SuspendAction(SuspendAction.SuspendActionType.UpdateLinkActionsSuspended))
                    {
                        fileReader.ReadDevices();
                        fileReader.ReadDeviceGroups(ref rootCollection); // modifies 'rootCollection'
                    }

                    fileReader.ReadVenueNode(_fsvFactory);

                    fileReader.ReadCrownFsvStore(_crownFsvStore);

                    fileReader.ReadVenueRecalls();

                    using (_globalContextTracker.DeclareContext<ICustomPanelBeingCreatedContext>(new CustomPanelBeingCreatedContext()))
                    {
                        fileReader.ReadCustomControlPanels();
                    }
                    fileReader.ReadMasterControlPanels();
                    var logicStatements = new List<LogicStatement>();
                    fileReader.ReadLogicStatements(ref logicStatements);
                    // This is not actually used to set the ruleEngine statements
                    // but rather to append to it so as to not lose statements
                    // when loading the designer files
                    RuleEngineAppendRuleStatements(logicStatements);
                    fileReader.ReadVenueView();

                    // This stores the opened windows for loading of said windows
                    _openedWindows = fileReader.ReadOpenedWindows();

                    using (var disModelActions = new SuspendAction(SuspendAction.SuspendActionType.VenueModelLoading))
                    using (var disUpdtLinkActions = new SuspendAction(SuspendAction.SuspendActionType.UpdateLinkActionsSuspended))
                    {
                        // Read venue model
                        fileReader.ReadVenueModel();
                        // Asserts that no collection view model in rootCollection contains a null
                        // item once the model is built.
                        TelnetLog.Assert(VerifyCollection(rootCollection));
                        // Published while model loading and link updates are still suspended.
                        _events.Publish(new VenueModelLoadedEvent());
                    }

                    using (var disUpdtLinkActions = new SuspendAction(SuspendAction.SuspendActionType.UpdateLinkActionsSuspended))
                    {
                        fileReader.ReadGroupingTree();
                        fileReader.ReadUserGroups();
                        // Read eq band map file.
                        fileReader.ReadEQBandMapping();
                        fileReader.ReadBandpassAssocations();
                    }

                    fileReader.ReadVenueInfoStore();

                    using (var disRunBlockActions = new SuspendAction(SuspendAction.SuspendActionType.RunBlockActionsSuspended))
                    {
                        fileReader.ReadLinks();
                    }

                    fileReader.ReadVenuePreferences(_timeZoneInfo, _fileVersionInfo, _generalOptions, _selfHealingOptions, _audioOptions, _roomColorSettings);

                    fileReader.ReadAVBStreams();

                    fileReader.ReadRoomCombine(_combinableRoomManager, _partitionManager, _roomConfigManager, _roomGroupsToPOMappingStore);

                    fileReader.ReadNonHiQnetAVBManager(_nonHiQnetAVBManager);

                    // Queued to the idle manager, so windows reopen after this method and its
                    // suspending scopes have finished, not during the read.
                    IdleMethodManager.Queue(LoadWindowSet);

                    // Tell reservation and control mode to sync up; will bring all subscribers online
                    _events.Publish(new AccessControl.SessionChangedMessage());


                    // The surface is looked up through the service locator here, not taken from
                    // Items. Zoom-to-fit happens only when that surface is a PMVenueViewModel and
                    // the preference is on.
                    var pmSurface = ServiceLocator.Instance.GetService<IPMVenueViewModel>() as PMVenueViewModel;
                    if (pmSurface != null && Utilities.TeltaNexApplication.PMPreferences.AutomaticZoomFitEnabled)
                    {
                        pmSurface.ZoomToFit();
                    }

                } //end using _globalContext for custom panel filter tracking
            }
            catch (Exception exp)
            {
                // Any exception during the read is logged and ends the read as Failure. The
                // finally block still runs.
                TeltaNexLog.Log((ushort)0, logType.Error, logCategory.System, logPriority.Critical, DateTime.Now, "ReadVenueFile", exp.ToString());
                return FileOperationResult.Failure;
            }
            finally
            {
                // Cleanup runs on success, on failure and on an early Cancelled return alike. An
                // error here changes the outcome only when the try body ran to the end, because a
                // return value the try already chose stands.
                try
                {
                    if (fileReader != null)
                    {
                        fileReader.Close();
                        _fileFactory.Release(fileReader);
                    }

                    // Clears the Caretaker singleton so that nothing recorded during the load
                    // remains in it.
                    Caretaker.Instance.Clear();

                    if (_venueSurface != null)
                        _venueSurface.FileLoaded();

                    // Reset here as well as set in InitReadOperation, so the flag is cleared even
                    // when the read failed.
                    NodeCollectionManager.Instance.LoadingXML = false;
                    _fileLoadNotifier.IsFileLoading = false;
                }
                catch (Exception exp)
                {
                    TeltaNexLog.Log((ushort)0, logType.Error, logCategory.System, logPriority.Critical, DateTime.Now, "ReadVenueFile", exp.ToString());
                    returnValue = FileOperationResult.Failure;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// True when none of the ICollectionViewModel entries contains a null item. Other kinds of
        /// entries are ignored.
        /// </summary>
        private bool VerifyCollection(IEnumerable<IVenueObject> rootCollection)
        {
            return !rootCollection.OfType<ICollectionViewModel>().Any(
                collection => collection.Items.Any(i => i == null));
        }

        /// <summary>
        /// Compares major and then minor versions against the application's ProductVersion. It
        /// returns 1 when the file is newer, -1 when it is older or a version is unavailable, and 0
        /// when they match. For example, with app 3.2: file 3.5 gives 1, file 2.9 gives -1, and
        /// file 3.2.7 gives 0.
        /// </summary>
        private static int CheckFileVersion(Version fileVersion)
        {


            if (fileVersion == null)
            {
                return -1;
            }

            Version AppVersion;

            if (!Version.TryParse(System.Windows.Forms.Application.ProductVersion, out AppVersion))
            {
                return -1;
            } // Broke app version, just grant file open permission

            // future file version on current version or on newer application
            if (fileVersion.Major > AppVersion.Major)
            {
                return 1;
            }

            // previous major file on latest software version
            if (fileVersion.Major < AppVersion.Major)
            {
                return -1;
            }

            // future minor file on current version software
            if (fileVersion.Minor > AppVersion.Minor)
            {
                return 1;
            }

            if (fileVersion.Minor < AppVersion.Minor)
            {
                return -1;
            }

            //All of our maintence releases are backwards compatible
            return 0;
        }


        /// <summary>
        /// Clears the data model, creates a new performance file and new performance file view.
        /// </summary>
        public void ClearAllData(bool restoreDefaults = true)
        {
            // Block actions, view refresh, file rebuilding and delete actions are suspended while
            // everything is reset, and resume only after FileClearEvent is published.
            using (new SuspendAction(SuspendAction.SuspendActionType.BatchProcessingSuspended))
            using (new VERefreshSuspendAction(true))
            using (new SuspendAction(SuspendAction.SuspendActionType.RebuildingFile))
            using (new SuspendAction(SuspendAction.SuspendActionType.DeleteActionsSuspended))
            {
                FileHelper.UnlockVenueFile();

                // Subscribers hear the Clear action before any state below is reset.
                _events.Publish(new SystemEvents(SystemAction.Clear));

                _ruleEngine.Clear();
                _presetVM.ClearPresets();
                _timeZoneInfo.RevertToDefault();
                _fileVersionInfo.RevertToDefault();
                _generalOptions.RevertToDefault();
                _selfHealingOptions.RevertToDefault();
                _audioOptions.RevertToDefault();
                _roomColorSettings.RevertToDefault();
                // Replaces the access-control session, since users and groups belong to the file.
                PMAccessControlManager.Instance.CreateNewSession();
                _eqTuningPanelViewModel.ClearData();

                _venueSurface = Items.OfType<IPMVenueViewModel>().FirstOrDefault();
                // The surface steps are skipped when Items holds no IPMVenueViewModel. With
                // restoreDefaults false, the surface is emptied but not reverted, which is what a
                // following read needs.
                if (_venueSurface != null)
                {
                    _venueSurface.RemoveAllElements();
                    _venueSurface.ResetOffsetAndOverrideZoom();
                    _haveDefaultState.RevertToDefault();
                    if (restoreDefaults)
                    {
                        _venueSurface.RevertToDefault();
                    }
                }

                NonHiQNetAVBTalkerStreamManager.Instance.RevertToDefault();
                StateVariable.ClearSVUnitTable();
                _venueRecall.GetVenuePresetCollection().Clear();
                HiQnetObjectCollectionManager.Instance.ClearCollection();
                HiQnetStateVariableCollectionManager.Instance.ClearCollection();
                // The venue node is initialized again from the network preferences' address
                // information after the global collections have been cleared.
                _fsvFactory.InitializeVenueNode(_preferences.AppIQNetAddrInfo);
                _presetVM.InitializePresets();
                _venueRecall.Initialize();
                if (TeltaNexApplication.VenueStorage != null) TeltaNexApplication.VenueStorage.Clear();
                GroupingToolboxViewModel.Reset();
                CurrentVenueFileName = string.Empty;
                Caretaker.Instance.Clear();

                // Published last, after every store has been reset and reinitialized.
                _events.Publish(new FileClearEvent());
            }
        }

        #endregion

        #region Rule Engine

        /// <summary>
        /// Adds extra rule statements to the rule engine. A rule whose name the engine already
        /// holds (the rule of a preset trigger on a panel read before) is not added again.
        /// </summary>
        /// <param name="logicStatements">The logic statements.</param>
        public void RuleEngineAppendRuleStatements(List<LogicStatement> logicStatements)
        {
            // Returns without adding anything when there is no engine or no statement list.
            if (_ruleEngine == null || _ruleEngine.RuleStatements == null)
                return;

            // This is the engine's own list. AddRange changes it in place, and the same list is
            // then handed back to the engine.
            List<LogicStatement> rules = _ruleEngine.RuleStatements;
            rules.AddRange(logicStatements.Where(statement => !rules.Any(rule => rule.Name == statement.Name)));
            RuleEngineSetRuleStatements(rules);
        }

        /// <summary>
        /// Sets the rule statements for the rule engine.
        /// </summary>
        /// <param name="logicStatements">The logic statements.</param>
        public void RuleEngineSetRuleStatements(List<LogicStatement> logicStatements)
        {
            // The timer is stopped before the statements change, so no tick evaluates a list that
            // is being replaced.
            RuleEngineSuspend();
            _ruleEngine.SetRuleStatements(logicStatements);
            RuleEngineStart();
        }

        /// <summary>
        /// Suspends the rule engine activity.
        /// </summary>
        public void RuleEngineSuspend()
        {
            // Does nothing when no timer exists. In that case the engine's Shutdown flag is left
            // as it is.
            if (_rulesEngineTimer != null && _ruleEngine != null)
            {
                // Set the flag to indicate that we are exiting the app.
                _ruleEngine.Shutdown = true;

                _rulesEngineTimer.Stop();
                _rulesEngineTimer.Tick -= RuleEngineEvent;
                _rulesEngineTimer.Dispose();
                _rulesEngineTimer = null;
            }
        }

        /// <summary>
        /// Starts a rule engine that executes every interval of time.
        /// </summary>
        private void RuleEngineStart()
        {
            // Tearing down first ensures that at most one timer is ever attached to
            // RuleEngineEvent.
            RuleEngineSuspend();

            // No timer is created when the engine holds no statements. In that case Shutdown stays
            // as the suspend left it.
            if (_ruleEngine != null && _ruleEngine.HasRuleStatements && _rulesEngineTimer == null)
            {
                // A Windows Forms timer raises Tick on the UI thread, so evaluation never runs
                // concurrently with UI work.
                _rulesEngineTimer = new System.Windows.Forms.Timer();
                _rulesEngineTimer.Tick += RuleEngineEvent;
                _rulesEngineTimer.Interval = (int)TimerInterval;
                _rulesEngineTimer.Start();

                // Reset the flag if it was set, following a prior rule 
                _ruleEngine.Shutdown = false;
            }
        }

        /// <summary>
        /// Handles the rule engine event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void RuleEngineEvent(object sender, System.EventArgs e)
        {
            // Runs on every tick. The navigation element shows whether the last evaluation
            // reported active rules.
            _navigationElement.RulesEventActive = _ruleEngine.Evaluate();
        }

        #endregion

        #region Private Helpers

        private void InitReadOperation()
        {
            // Also set at the start of ReadVenueFile. Both run before ClearAllData clears the
            // data.
            NodeCollectionManager.Instance.LoadingXML = true;
            ClearAllData(false);
        }


        private void ReapFileIO(object doomedObject)
        {
            // Called by the reaper subscription registered in the constructor.
            _ruleEngine.Clear();
        }

        /// <summary>
        /// Loads the window set.
        /// </summary>
        private void LoadWindowSet()
        {
            // Only the first window set is reopened. An empty or null list triggers an assert
            // instead.
            if (_openedWindows != null && _openedWindows.Count > 0)
            {
                foreach (FormState state in _openedWindows[0])
                {
                    // Stops opening windows once the user object count passes the safe limit.
                    // Windows already opened stay open.
                    if (UserObjectInterop.GetUserObjectCount() > UserObjectInterop.SafeWindowsUserObjectLimit)
                    {
                        /// if we just crashed, there's a good chance the screen is zoomed
                        /// in to catch bugs.  If we don't break, we will likely repeat the
                        /// crash ad infinitum
                        break;
                    }

                    try
                    {
                        // A Win32Exception from hosting one form stops the loop, so later windows
                        // in the set are not opened.
                        _panelFactory.HostForm(state);
                    }
                    catch (Win32Exception)
                    {
                        // Nothing to do here.
                        break;
                    }
                }
            }
            else
            {
                TelnetLog.Assert(false, "Open window information null or empty");
            }
        }

        /// <summary>
        /// Logs the exception.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="exp">The exp.</param>
        private StringBuilder LogFileException(string message, Exception exp)
        {
            // The message is built as the caller's text, then the exception message, then a label
            // line, then the full exception text.
            StringBuilder msg = new StringBuilder(message);
            msg.Append(Environment.NewLine);
            msg.Append(exp.Message);
            msg.Append(Environment.NewLine);
            msg.Append("Exception thrown was:");
            msg.Append(Environment.NewLine);
            msg.Append(exp);

            // Always logged as a critical internal error under the "Save" source. The built text
            // is also returned to the caller.
            _logEvents.Log(0, Foundation.Interfaces.LogType.Error, Foundation.Interfaces.LogCategory.Internal,
                Foundation.Interfaces.LogPriority.Critical, DateTime.Now, "Save", msg.ToString());

            return msg;
        }


        public void SaveWindowSet()
        {
            // Dispatcher.Invoke runs the capture synchronously on the UI thread, so set 0 is
            // updated before WriteOpenedWindows reads it.
            System.Windows.Application.Current.Dispatcher.Invoke(
                        new Action(
                            () =>
                            {
                                FormStateCollection newCollection = GetFormStateCollection();
                                // Keeps the current set's name, and uses it as the caption too,
                                // replacing the placeholder name from GetFormStateCollection.
                                newCollection.Name = _openedWindows[0].Name;
                                newCollection.Caption = newCollection.Name;
                                _openedWindows[0] = newCollection;
                            }));
        }

        #endregion

        #region File Version and Header information

        /// <summary>
        /// Declared for the span of a read. Disposal at the end of the using scope in ReadVenueFile
        /// sets IsDisposed, which marks the context as ended.
        /// </summary>
        private class FileLoadContext : IFileLoadContext
        {
            #region Property Implementation

            public bool IsDisposed { get; private set; }

            #endregion

            #region Method Implementation

            public void Dispose()
            {
                IsDisposed = true;
            }

            #endregion
        }

        /// <summary>
        /// Reads the header in a venue file with a given file name.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <returns>Returns the venue file header with version information.</returns>
        public static PMVenueFileHeader ReadVenueFileHeader( String fileName )
        {
            // Returns null on any failure, such as a missing or unreadable file or a header that
            // cannot be parsed.
            try
            {
                using (FileStream fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, 
                    System.IO.FileAccess.Read))
                {
                    return ReadVenueFileHeader(fileStream);
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the header in a venue file with a given file stream.
        /// </summary>
        /// <param name="fileStream">The file stream.</param>
        /// <returns>Returns the venue file header with version information.</returns>
        private static PMVenueFileHeader ReadVenueFileHeader( System.IO.FileStream fileStream)
        {
            // Reads only the first 12 bytes of the stream, which is where the writer puts the
            // header.
            byte[] header = new Byte[12];
            fileStream.Read(header, 0, header.Length);
            PMVenueFileHeader fileHeader;

            fileHeader = PMVenueFileHeader.FromByteArray(header);
            return fileHeader;
        }

        /// <summary>
        /// Determines whether the [is current venue file version] [the specified filename].
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns>true if is current venue file version otherwise false.</returns>
        public bool IsCurrentVenueFileVersion( String filename )
        {
            // A path that does not exist counts as current, so saving to a new file never triggers
            // the version prompt.
            if ( !File.Exists( filename ) )
                return true;

            PMVenueFileHeader header = ReadVenueFileHeader( filename );
            // An unreadable header counts as not current. Otherwise only version 4 counts as
            // current.
            if (header != null)
                return header.Version == 4f;
            else
                return false;
        }


        #endregion
        #endregion
    }
}
