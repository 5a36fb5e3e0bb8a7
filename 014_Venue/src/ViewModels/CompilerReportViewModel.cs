/*
 * Keeps a dockable list of compiler records collected from one AudioDeviceCompilerReport per
 * tracked node, and lets the user filter that list by device. Start subscribes to node events.
 * Each added node gets a report in _ralrarexNodes and an entry in AudioDevices, after the leading
 * "All Devices" entry. Node additions and report changes push device guids into _guidsToUpdate and
 * queue IdleUpdateCompilerReport through IdleMethodManager. That pass rebuilds CompilerRecords for
 * every node or only for the filtered node. Clicking a record opens its surface, and mode messages
 * can hide the window and turn off that navigation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Caliburn.Micro;
using Controls;
using Infragistics.Windows.DockManager;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Utilities;

namespace Venue.ViewModels
{
    public class CompilerReportViewModel : AuxiliaryScreen, ICompilerReport, IWindowViewModel, IHaveDockingPrecedence, IHandleModeChanged<IModeEnteredMessage>, IHandle<SelectionEvent>, IReapOnlyOnApplicationClose
    {
        /// <summary>
        /// Label of the first filter entry, which stands for every node. It is paired with
        /// _defaultDeviceGuid rather than with any node's guid.
        /// </summary>
        private const string AllDevices = "All Devices";
        private readonly IWpfDeviceScreenManager _wpfDeviceScreenManager;
        private readonly IStateMachine _stateMachine;
        private readonly IEventAggregator _events;
        private readonly INodeEvents _nodeEvents;
        private readonly IViewModelUndoStore _viewModelUndoStore;
        private readonly IHiQnetObjectCollectionManager _hqObjectManager;
        /// <summary>
        /// One report per tracked node. The keys are also searched by address when a node's address
        /// changes.
        /// </summary>
        private Dictionary<ISoundwebLondonNode, AudioDeviceCompilerReport> _ralrarexNodes;
        /// <summary>
        /// A fresh random guid for each instance that marks the all-devices filter entry.
        /// CanUpdateRecords and IdleUpdateCompilerReport compare the current filter against it.
        /// </summary>
        private Guid _defaultDeviceGuid;
        private ObservableCollection<ICompilerRecord> _compilerRecords;
        private ICompilerRecord _selectedRecord;
        private ContentPane _compilerReportPane;
        private bool _isKioskMode;
        /// <summary>
        /// Guids of devices whose records changed since the last idle pass. Every idle pass clears
        /// this list.
        /// </summary>
        private List<Guid> _guidsToUpdate = new List<Guid>();
        private ObservableCollection<AudioDeviceWrapper> _audioDevices;
        private AudioDeviceWrapper _currentDeviceFilter;
        /// <summary>
        /// Reference to the all-devices entry, so that removing the filtered node can fall back to
        /// it.
        /// </summary>
        private AudioDeviceWrapper _defaultAudioDevice;
        private IWindowRemote _remote;
        private IWindowGovernor _windowGovernor;
        /// <summary>
        /// Created on first read of DefaultDisplaySettings.
        /// </summary>
        private DockManagerSettings _docksetting;

        public CompilerReportViewModel(INodeEvents nodeEvents, IStateMachine stateMachine, IWpfDeviceScreenManager wpfDeviceScreenManager, IEventAggregator events, ICommonRemoteFactory commonRemoteFactory, IWindowGovernor windowGovernor, IHiQnetObjectCollectionManager hqObjectManager, IViewModelUndoStore undoStore)
        {
            // Any null among the eight dependencies throws ArgumentException with only the
            // constructor name as its message.
            if (nodeEvents == null || stateMachine == null || wpfDeviceScreenManager == null || events == null || commonRemoteFactory == null || windowGovernor == null || undoStore == null || hqObjectManager == null)
            {
                throw new ArgumentException("CompilerReportViewModel constructor");
            }

            _nodeEvents = nodeEvents;
            _stateMachine = stateMachine;
            _wpfDeviceScreenManager = wpfDeviceScreenManager;
            _events = events;
            _windowGovernor = windowGovernor;
            _viewModelUndoStore = undoStore;
            _hqObjectManager = hqObjectManager;
            // This subscription is what delivers SelectionEvent and IModeEnteredMessage to the two
            // Handle methods.
            _events.Subscribe(this);
            _stateMachine.Subscribe(this, ConfigureAudio.BlueFinalCompile);
            // Must be assigned before Initialize, which builds the all-devices entry from this
            // guid.
            _defaultDeviceGuid = Guid.NewGuid();
            DisplayName = "Compiler Report";
            _remote = commonRemoteFactory.CreateRemote(() => this);
            Initialize();
        }

        private void Initialize()
        {
            _ralrarexNodes = new Dictionary<ISoundwebLondonNode, AudioDeviceCompilerReport>();
            _compilerRecords = new ObservableCollection<ICompilerRecord>();
            // Assigned through the property so bindings are notified. The all-devices entry is
            // added first, and OnDeviceSelectionChanged relies on it staying at index 0.
            AudioDevices = new ObservableCollection<AudioDeviceWrapper>();
            _currentDeviceFilter = new AudioDeviceWrapper(_defaultDeviceGuid, AllDevices);
            AudioDevices.Add(_currentDeviceFilter);
            _defaultAudioDevice = _currentDeviceFilter;
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // The pane is visible only while the KioskOrVenueRemote mode is active, and is
            // collapsed otherwise.
            MakeCompilerReportVisible(_stateMachine.ActiveModes.Contains(SoundwebLondon.KioskOrVenueRemote));
        }

        public void NavigateToPo(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // Only list items qualify, because the clicked record is read from the item's Content.
            if (sender == null || !(sender is ListViewItem)) { return; }
            var record = (((ListViewItem)sender).Content as ICompilerRecord);
            // Navigation needs a parent key on both the clicked record and the current
            // SelectedRecord. It is also skipped once Handle(IModeEnteredMessage) has set kiosk
            // mode, which nothing shown resets.
            if (_isKioskMode || record == null || record.ParentKey == null || _selectedRecord == null || _selectedRecord.ParentKey == null) { return; }

            // The CompileReport suspension lasts for the whole navigation and is disposed on both
            // exits from the block, including the early return.
            using (new SuspendAction(SuspendAction.SuspendActionType.CompileReport))
            {
                // A warning tied to a processing object opens that object's surface and highlights
                // its view model instead of opening a wire surface. The cast to
                // IHaveAssociatedSurface throws if the object does not implement it.
                var warningRecord = record as WarningCompilerRecord;
                if (warningRecord != null && warningRecord.ProcessingObject != null)
                {
                    _wpfDeviceScreenManager.FindOrCreateAndThenShowScreen(((IHaveAssociatedSurface)warningRecord.ProcessingObject).AssociatedSurface);
                    // The view model is looked up in the undo store by the object's key. If the
                    // result is not an IProcessingObjectViewModel, the screen still opens but
                    // nothing is highlighted.
                    var po = _viewModelUndoStore.Get(warningRecord.ProcessingObject.Key) as IProcessingObjectViewModel;
                    if (po != null)
                    {
                        po.HighlightSelfAndUnhilightAllOthers();
                    } 
                    return;
                }
                // Every other record opens the wire surface keyed by its parent key.
                _wpfDeviceScreenManager.FindOrCreateAndThenShowScreen(new WireSurfaceScreenKey(record.ParentKey));
            }
        }

        public void OnDeletePressed(object sender, KeyEventArgs e)
        {
            // The Delete key is marked handled so it stops at this list. All other keys pass
            // through untouched.
            if (e.Key == Key.Delete)
            {
                e.Handled = true;
            }
        }

        private void OnDeviceSelectionChanged(AudioDeviceWrapper newDevice)
        {
            if (newDevice == null) { return; }
            // Matching the first entry means the all-devices filter, so all records are shown at
            // once. Any other device only queues a refresh for its guid.
            if (AudioDevices.First().AudioGuid.Equals(newDevice.AudioGuid))
            {
                ShowAllRecords();
                return;
            }
            UpdateCompilerReport(newDevice.AudioGuid);
        }

        public void ResetSelectedRecord()
        {
            if (SelectedRecord != null)
            {
                SelectedRecord.IsSelected = false;
            }
            SelectedRecord = null;
        }

        public ICompilerRecord SelectedRecord
        {
            get { return _selectedRecord; }
            set
            {
                // Clears IsSelected on the old record and sets it on the new one. The change
                // notification fires even when the value is unchanged.
                if (_selectedRecord != value)
                {
                    if (_selectedRecord != null)
                    {
                        _selectedRecord.IsSelected = false;
                    }
                    _selectedRecord = value;
                    if (_selectedRecord != null)
                    {
                        _selectedRecord.IsSelected = true;
                    }
                }
                NotifyOfPropertyChange(() => SelectedRecord);
            }
        }

        public ObservableCollection<ICompilerRecord> CompilerRecords
        {
            get { return _compilerRecords; }
            private set
            {
                _compilerRecords = value;
                NotifyOfPropertyChange(() => CompilerRecords);
            }
        }

        public ObservableCollection<AudioDeviceWrapper> AudioDevices
        {
            get { return _audioDevices; }
            set
            {
                _audioDevices = value;
                NotifyOfPropertyChange(() => AudioDevices);
            }
        }

        /// <summary>
        /// Start and Stop must be called in pairs. Events do not deduplicate handlers, so calling
        /// Start twice makes each handler run twice per event.
        /// </summary>
        public void Start()
        {
            _nodeEvents.ElementAdded += OnNodeElementAdded;
            _nodeEvents.ElementRemoved += OnNodeElementRemoved;
            _nodeEvents.ElementNameChanged += OnNodeElementNameChanged;
            _nodeEvents.LegacyNodeAddressChanged += OnNodeAddressChanged;
        }

        public void Stop()
        {
            _nodeEvents.ElementAdded -= OnNodeElementAdded;
            _nodeEvents.ElementRemoved -= OnNodeElementRemoved;
            _nodeEvents.ElementNameChanged -= OnNodeElementNameChanged;
            _nodeEvents.LegacyNodeAddressChanged -= OnNodeAddressChanged;
        }

        public AudioDeviceWrapper CurrentDeviceFilter
        {
            get { return _currentDeviceFilter; }
            set
            {
                // The records are refreshed before bindings hear of the change: at once for all
                // devices, or through the idle queue for a single device.
                _currentDeviceFilter = value;
                OnDeviceSelectionChanged(_currentDeviceFilter);
                NotifyOfPropertyChange(() => CurrentDeviceFilter);
            }
        }

        public void Handle(SelectionEvent message)
        {
            // Any selection event elsewhere clears the selected record.
            SelectedRecord = null;
        }

        public void Handle(IModeEnteredMessage message)
        {
            // Only when this screen is active and the editor mode is entered. The window is then
            // hidden and record navigation is turned off.
            if (IsActive && _stateMachine.IsInMode(FunctionalityModes.RemoteExperienceEditor))
            {
                _isKioskMode = true;
                _windowGovernor.Hide(this);
            }
        }

        private void AddSoundwebLondonNode(ISoundwebLondonNode soundwebLondonNode)
        {
            // A node already tracked is ignored, so no second report or filter entry is created
            // for it.
            if (_ralrarexNodes.ContainsKey(soundwebLondonNode))
            {
                return;
            }

            var ralrarex = new AudioDeviceCompilerReport(soundwebLondonNode, _nodeEvents, _hqObjectManager);
            // The report raises this event when its errors change, which feeds the idle refresh.
            // RemoveSoundwebLondonNode detaches it again.
            ralrarex.OnDeviceCompilerErrorsChanged += UpdateCompilerReport; 
            _ralrarexNodes.Add(soundwebLondonNode, ralrarex);
            // Label format is "Address: Name". For example, address 3 and name "Lobby" give "3:
            // Lobby". UpdateDeviceName builds the same format.
            var s = soundwebLondonNode.Address + ": " + soundwebLondonNode.Name;
            AudioDevices.Add(new AudioDeviceWrapper(soundwebLondonNode.AudioGuid, s));
            // Queues a refresh so that, under the all-devices filter, the new node's records
            // appear after the idle pass.
            UpdateCompilerReport(soundwebLondonNode.AudioGuid);
        }

        private void RemoveSoundwebLondonNode(ISoundwebLondonNode soundwebLondonNode)
        {
            AudioDeviceCompilerReport ralrarex = null;
            _ralrarexNodes.TryGetValue(soundwebLondonNode, out ralrarex);
            if (ralrarex != null)
            {
                // Records are removed while the report still exists, before it is disposed.
                // Removal happens only if the current filter could be showing them.
                RemoveRecordsOfBluDevice(ralrarex);
                ralrarex.OnDeviceCompilerErrorsChanged -= UpdateCompilerReport;
                _ralrarexNodes.Remove(soundwebLondonNode);
                ralrarex.Dispose();
                var ad = GetAudioDevice(soundwebLondonNode);
                if (ad != null)
                {
                    AudioDevices.Remove(ad);
                    // If the filter pointed at the removed node, or was null, it falls back to all
                    // devices. The property setter then rebuilds every record.
                    if (CurrentDeviceFilter == null || CurrentDeviceFilter.AudioGuid.Equals(soundwebLondonNode.AudioGuid))
                    {
                        CurrentDeviceFilter = _defaultAudioDevice;
                    }
                }
            }
        }

        private AudioDeviceWrapper GetAudioDevice(ISoundwebLondonNode soundwebLondonNode)
        {
            // Returns the first entry with a matching guid, or null when there is none.
            var foundDevice = from ad in AudioDevices where ad.AudioGuid.Equals(soundwebLondonNode.AudioGuid) select ad;
            return foundDevice.FirstOrDefault();
        }

        private void ShowAllRecords()
        {
            // Clears the list and rebuilds it from every report, in dictionary enumeration order.
            CompilerRecords.Clear();
            foreach (var keyValuePair in _ralrarexNodes)
            {
                AddRecordsOfBluDevice(keyValuePair.Value);
            }
        }

        private void AddRecordsOfBluDevice(AudioDeviceCompilerReport keyValuePair)
        {
            foreach (var record in keyValuePair.GetCompilerRecords())
            {
                CompilerRecords.Add(record);
            }
        }

        private void RemoveRecordsOfBluDevice(AudioDeviceCompilerReport keyValuePair)
        {
            // Same test as the idle pass: records are removed only when the filter is all devices
            // or this node.
            if (CanUpdateRecords(keyValuePair.NodeId))
            {
                foreach (var record in keyValuePair.GetCompilerRecords())
                {
                    CompilerRecords.Remove(record);
                }
            }
        }

        private void OnNodeElementNameChanged(IVenueItem item, string oldName, string newName)
        {
            // Items that are not nodes become null, which UpdateDeviceName ignores.
            var ralrarexDevice = item as ISoundwebLondonNode;
            UpdateDeviceName(ralrarexDevice);
        }

        private void OnNodeAddressChanged(ushort nodeAddressOld, ushort nodeAddressNew)
        {
            // Looks for the tracked node whose Address equals the new address. If none matches,
            // nothing changes.
            var ralrarexDevice = (from node in _ralrarexNodes.Keys where node.Address.Equals(nodeAddressNew) select node).FirstOrDefault();
            if (ralrarexDevice != null)
            {
                UpdateDeviceName(ralrarexDevice);
            }
        }

        private void UpdateDeviceName(ISoundwebLondonNode ralrarexDevice)
        {
            // Server devices are skipped, in step with OnNodeElementAdded, which never tracks
            // them.
            if (ralrarexDevice == null || ralrarexDevice is IHiQnetServerDevice) { return; }
            string name;
            var device = GetAudioDevice(ralrarexDevice);
            if (device != null)
            {
                 name = ralrarexDevice.Address + ": " + ralrarexDevice.Name;
                // The Name setter raises PropertyChanged, so the filter list shows the new label.
                device.Name = name;
            }
        }

        private void OnNodeElementRemoved(IVenueItem item)
        {
            var ralrarexDevice = item as ISoundwebLondonNode;
            if (ralrarexDevice == null)
            {
                return;
            }
            RemoveSoundwebLondonNode(ralrarexDevice);
        }

        private void OnNodeElementAdded(IVenueItem item)
        {
            var ralrarexDevice = item as ISoundwebLondonNode;
            // Items that are not nodes, and server devices, are never tracked.
            if (ralrarexDevice == null || ralrarexDevice is IHiQnetServerDevice)
            {
                return;
            }
            AddSoundwebLondonNode(ralrarexDevice);
        }

        public void UpdateCompilerReport(Guid deviceId)
        {
            // Guids build up in _guidsToUpdate until IdleUpdateCompilerReport runs and clears the
            // list.
            _guidsToUpdate.Add(deviceId);
            IdleMethodManager.Queue(IdleUpdateCompilerReport);
        }

        public void UpdateCompilerReport(List<Guid> deviceId)
        {
            _guidsToUpdate.AddRange(deviceId);
            IdleMethodManager.Queue(IdleUpdateCompilerReport);
        }

        private void IdleUpdateCompilerReport()
        {
            // The filter in force when the idle pass runs, not when it was queued, decides what
            // gets rebuilt.
            var guidToUpdate = CurrentDeviceFilter.AudioGuid;
            // A full rebuild covers every pending guid, so they are all dropped.
            if (guidToUpdate.Equals(_defaultDeviceGuid))
            {
                ShowAllRecords();
                _guidsToUpdate.Clear();
                return;
            }

            // Only a pending guid equal to the filtered device passes CanUpdateRecords, and the
            // first match rebuilds the records from that node's report. For example, with the
            // filter on node A and pending guids [B, A], B is skipped and A's records replace the
            // list.
            foreach (var updateGuid in _guidsToUpdate)
            {
                if (CanUpdateRecords(updateGuid))
                {
                    foreach (var keyValuePair in _ralrarexNodes)
                    {
                        if (keyValuePair.Key.AudioGuid.Equals(updateGuid))
                        {
                            CompilerRecords.Clear();
                            AddRecordsOfBluDevice(keyValuePair.Value);
                            _guidsToUpdate.Clear();
                            return;
                        }
                    }
                }
            }

            // No pending guid matched the filter, so the list is cleared and the records stay as
            // they are.
            _guidsToUpdate.Clear();
        }

        /// <summary>
        /// Returns true when the filter is all devices or the given guid, and false when there is
        /// no filter.
        /// </summary>
        private bool CanUpdateRecords(Guid parentGuid)
        {
            if (CurrentDeviceFilter != null)
            {
                var filterDeviceId = CurrentDeviceFilter.AudioGuid;
                if (filterDeviceId.Equals(_defaultDeviceGuid) || CurrentDeviceFilter.AudioGuid.Equals(parentGuid))
                {
                    return true;
                }
            }
            return false;
        }

        private void MakeCompilerReportVisible(bool isVisible)
        {
            // The view is fetched once and cached. If it is not a ContentPane, visibility is left
            // unchanged.
            if (_compilerReportPane == null)
            {
                _compilerReportPane = GetView() as ContentPane;
            }
            if (_compilerReportPane != null)
            {
                _compilerReportPane.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public IWindowRemote Remote
        {
            get { return _remote; }
        }

        public DockManagerSettings DefaultDisplaySettings
        {
            // Built on first read and docked at the bottom, then reused.
            get { return _docksetting ?? (_docksetting =  new DockManagerSettings(true, PaneLocation.DockedBottom)); }
        }

        public DocumentOrderOptions DockOrder
        {
            // Fixed docking precedence. Views of the same order are not replaced.
            get { return DocumentOrderOptions.Fourth; }
        }

        public bool ReplacesViewsOfSameOrder
        {
            get { return false; }
        }

        public IVenueElementKey AssociatedElementKey
        {
            // The report is not tied to any venue element.
            get { return null; }
        }
    }

    /// <summary>
    /// One entry in the device filter list. Its guid is fixed at construction, and only Name can
    /// change, raising PropertyChanged.
    /// </summary>
    public class AudioDeviceWrapper : INotifyPropertyChanged
    {
        private Guid audioGuid;
        private string _name;

        public AudioDeviceWrapper(Guid guid, string name)
        {
            audioGuid = guid;
            _name = name;
        }

        public Guid AudioGuid
        {
            get { return audioGuid; }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // The event is raised only when a handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


    }
}
