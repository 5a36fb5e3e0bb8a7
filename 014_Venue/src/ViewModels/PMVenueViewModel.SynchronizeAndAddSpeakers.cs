/*
 * Handles Production Manager event messages and helper steps for the venue surface. It refreshes
 * command and ribbon availability when amplification, array configuration, matching or preferences
 * change, resets network-sync signals on file new or clear, and opens the EQ, array-tapering and
 * LAC panels. The longer paths add racks and speakers dropped from the toolbox: they request start
 * addresses, pick or create a container and add the products. They also match offline venue
 * devices to detected online nodes, then send or receive each matched device's configuration.
 * Shared state includes the mode state machine, the collection factory's SpeakerContainers choice,
 * the sync events object and the cached panel view models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AccessControl;
using Caliburn.Micro;
using Controls.Views;
using EventLog;
using Foundation;
using Foundation.Enumerations;
using Foundation.Events;
using Foundation.Extensions;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.Ribbon;
using NetworkSynchronization;
using PMComponents;
using PMComponents.Controls;
using PMComponents.Interfaces;
using PMComponents.ViewModels;
using Utilities;
using Utilities.ViewModels;

namespace Venue.ViewModels
{
	/// <summary>
	/// Class that handles Production Manager related functionality.
	/// </summary>
    public partial class PMVenueViewModel : Surface<IVenueObject>, IPMVenueViewModel, ISupportLAC
    {
        private void SwitchACDisplay()
        {
            foreach (GlobalQSubrangedViewModel model in GlobalQSubrangedViewModel.GlobalCollection)
            {
            }
        }

        /// <summary>
        /// True only when the Delay function and the AllOff root delay type are both active in the
        /// state machine at the same time.
        /// </summary>
        private bool IsDelayModeChange()
        {
            return _stateMachine.IsInMode(PMModeFunctions.Delay) && _stateMachine.IsInMode(PMRootDelayType.AllOff);
        }

        /// <summary>
        ///     Sets the circuit indication based off of the selected Delay mode
        /// </summary>
        private void HandleDelayModeChange()
        {
            // Outside Delay mode nothing happens and the current indication stays. The delay types
            // are tested in a fixed order and the first match wins. Each branch passes the current
            // RackCircuitTypeShown as the second argument, so only the indication kind changes.
            if (_stateMachine.IsInMode(PMModeFunctions.Delay))
            {
                if (_stateMachine.IsInMode(PMDelayType.Alignment))
                {
                    SetCircuitIndication(CircuitIndications.Alignment, RackCircuitTypeShown);
                }
                else if (_stateMachine.IsInMode(PMDelayType.PerBand))
                {
                    SetCircuitIndication(CircuitIndications.PerBand, RackCircuitTypeShown);
                }
                else if (_stateMachine.IsInMode(PMDelayType.Seconds))
                {
                    SetCircuitIndication(CircuitIndications.DelayMs, RackCircuitTypeShown);
                }
                else if (_stateMachine.IsInMode(PMDelayType.Feet))
                {
                    SetCircuitIndication(CircuitIndications.DelayFt, RackCircuitTypeShown);
                }
                else if (_stateMachine.IsInMode(PMDelayType.Meters))
                {
                    SetCircuitIndication(CircuitIndications.DelayM, RackCircuitTypeShown);
                }
                else
                {
                    // Reached in Delay mode when none of the five listed delay types is active.
                    SetCircuitIndication(CircuitIndications.NoYield, RackCircuitTypeShown);
                }
            }
        }

        /// <summary>
        /// Reacts to when the Amplify button is pressed in ProductionManager by refreshing the tuning and ribbon button states.
        /// </summary>
        /// <param name="message">The message.</param>
        public virtual void Handle(PMAmplifyEvent message)
        {
            // A null message is ignored. Otherwise bound views re-read CanSetSpeakerTunings and
            // the ribbon buttons re-evaluate their states.
            if (message != null)
            {
                NotifyOfPropertyChange(() => CanSetSpeakerTunings);
                NotifyRibbonButtons();
            }
        }

        public virtual void Handle(PMRearFiringChangedEvent message)
        {
            // A rear-firing change only affects ribbon button states. A null message is ignored.
            if (message != null)
            {
                NotifyRibbonButtons();
            }
        }

        public void Handle(FileNewEvent message)
        {
            // Both network-sync signals are reset. The message content is not read, so it is not
            // checked for null.
            _pmNetworkSyncEvents.ResetSyncInitializationEvent();
            _pmNetworkSyncEvents.ResetDeviceSyncCompletionEvent();
        }

        public void Handle(FileClearEvent message)
        {
            _pmNetworkSyncEvents.ResetSyncInitializationEvent();
            _pmNetworkSyncEvents.ResetDeviceSyncCompletionEvent();
            // Unlike FileNew, clearing also marks the speaker container choice Invalid. That is
            // one of the conditions under which AddSpeakersFromToolBox infers or asks for a
            // container type when speakers are dropped with an empty object list.
            _collectionFactory.SpeakerContainers = SpeakerContainers.Invalid;
        }

        public void Handle(ExplorerItemIsMatchChangedMessage message)
        {
            // The message and its Node must be non-null, because the node key is read directly.
            IDeviceViewModel vm = FindDevice(message.Node.Key);
            if (vm != null)
            {
                vm.RaiseIsMatchedChanged();
            }

            // Subscribers are updated even when no device view model was found for the key.
            UpdateMatchedDeviceCountSubscribers();
        }

        public void Handle(PMArrayConfigDialogChanged message)
        {
            // Only a non-null message reporting an actual change makes the tuning and go-online
            // flags re-evaluate.
            if (message != null && message.IsChanged)
            {
                NotifyOfPropertyChange(() => CanSetSpeakerTunings);
                NotifyOfPropertyChange(() => CanGoOnline);
            }
        }

        public void Handle(ApplicationPreferencesEvent message)
        {
            // Any application preference change re-applies the measurement-tab mode, whether or
            // not that preference changed.
            TryDisplayMeasurementMode();
        }

        /// <summary>
        ///     Changes the production manager mode depending on the preference
        /// </summary>
        private void TryDisplayMeasurementMode()
        {
            // If the preferences object is not an IPMPreferences, the measurement mode is left as
            // it is.
            IPMPreferences pm = _prefContainer.Prefs as IPMPreferences;
            if (pm != null)
            {
                if (pm.IsMeasurementTabEnabled)
                {
                    _stateMachine.ChangeMode(PMPrefMsrmt.Enabled);
                }
                else
                {
                    _stateMachine.ChangeMode(PMPrefMsrmt.Disabled);
                }
            }
        }

        private void UpdateMatchedDeviceCountSubscribers()
        {
            // Each stored entry's Target is filtered with OfType, which drops null targets and
            // objects that do not implement IReceiveDeviceCountUpdates.
            IEnumerable<IReceiveDeviceCountUpdates> subscribers =
                _matchedDeviceCountSubscribers.Select(x => x.Target).OfType<IReceiveDeviceCountUpdates>();
            foreach (IReceiveDeviceCountUpdates reciever in subscribers)
            {
                // Every remaining subscriber gets DeviceState.On together with the model's current
                // MatchedDeviceCount.
                reciever?.DeviceCountChanged(DeviceState.On, _model.MatchedDeviceCount);
            }
        }

        /// <summary>
        /// True when at least one circuitable container's grid has an associated bandpass. An empty
        /// container collection yields false.
        /// </summary>
        public bool HasAmplifiedContainers =>
            _pmVenueMed.CircuitableContainers.Any(vm => vm.CircuitGridModel.HasAssociatedBandpass);

        #region Child Management

        /// <summary>
        /// Holds the most recently created wrapper. Each launch below replaces it.
        /// </summary>
        private PMComponents.LACWrapper LacWrapper { get; set; }

        /// <summary>
        ///     LAC Array model passed to this method.
        /// </summary>
        /// <param name="lacArrayViewModel">The lac array view model.</param>
        /// <param name="column">The column.</param>
        public void LaunchLacInConfigureMode(ILACSpeaker lacArrayViewModel, int column)
        {
            // Configure mode passes the speakers in the other columns of the same array.
            // Array-shading mode passes null for them instead.
            IConfigByLAC configByLAC = lacArrayViewModel.GetLacColumnHelper(column);
            TelnetLog.Assert(configByLAC != null);
            List<SpeakerModel> devicesInOtherCols = configByLAC.DevicesInOtherColumns(column);
            LacWrapper = CreateLACWrapper(configByLAC, devicesInOtherCols);
            // The wrapper is shown and the ribbon refreshed only after creation, so ribbon states
            // can reflect the new wrapper.
            TelnetLog.Assert(LacWrapper != null);
            LacWrapper.ShowInConfigureMode();
            NotifyRibbonButtons();
        }

        /// <summary>
        ///     LAC Array model passed to this method.
        /// </summary>
        /// <param name="lacArrayViewModel">The lac array view model.</param>
        /// <param name="column">The column.</param>
        public void LaunchLacInArrayShadingMode(ILACSpeaker lacArrayViewModel, int column)
        {
            // Same sequence as configure mode, but with no other-column devices.
            IConfigByLAC viewModelData = lacArrayViewModel.GetLacColumnHelper(column);
            TelnetLog.Assert(viewModelData != null);
            LacWrapper = CreateLACWrapper(viewModelData, null);
            TelnetLog.Assert(LacWrapper != null);
            LacWrapper.ShowInArrayShadingMode();
            NotifyRibbonButtons();
        }

        #endregion

        public void ShowEQPanel()
        {
            // While parametric EQ actions are suspended, the panel is neither created nor
            // refreshed.
            if(SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.EQParametric))
                return;

            // An existing panel is only switched to its current mode. The service lookup and
            // initialization below run just once per cached instance.
            if(_eqTuningPanel != null)
            {
                _eqTuningPanel.SetMode();
                return;
            }

            // Order matters here: the view model is initialized first, then this surface is hidden
            // and the panel shown, and InitializePanel runs after the panel has been shown.
            IWindowGovernor wg = ServiceLocator.Instance.GetService<IWindowGovernor>();
            _eqTuningPanel =
                (EQTuningPanelViewModel)ServiceLocator.Instance.GetService<IEQTuningPanelViewModel>();

            _eqTuningPanel.InitializeViewModel();

            wg.Hide(this);
            wg.Show(_eqTuningPanel);
            _eqTuningPanel.InitializePanel();
        }

        public void ShowGroupArrayTaperingPanel()
        {
            // Uses the same EQParametric suspension check as the EQ panel.
            if(SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.EQParametric))
                return;

            // Once the panel exists, further calls do nothing. There is no mode refresh as there
            // is in ShowEQPanel.
            if(_groupArrayTaperingPanel != null)
                return;

            IWindowGovernor wg = ServiceLocator.Instance.GetService<IWindowGovernor>();
            _groupArrayTaperingPanel =
                (GroupArrayTaperingViewModel)ServiceLocator.Instance.GetService<IGroupArrayTaperingViewModel>();
            _groupArrayTaperingPanel.InitializeViewModel();
            wg.Hide(this);
            wg.Show(_groupArrayTaperingPanel);
        }

        /// <summary>
        /// The setter copies the value to the sync events' IsAutoMatchDone and refreshes the
        /// tab-command flags. Setting it through the property keeps the two values equal.
        /// </summary>
        private bool IsAutoMatchPressed
        {
            get { return _isAutoMatchPressed; }
            set
            {
                _isAutoMatchPressed = value;
                _pmNetworkSyncEvents.IsAutoMatchDone = value;
                NotifyOnlineControlModes();
            }
        }

        /// <summary>
        /// A device's match-state change only makes the tab buttons re-check their availability.
        /// </summary>
        private void _ncmEvents_IsMatchedChanged(IAddressableDevice node)
        {
            NotifyOnlineControlModes();
        }

        /// <summary>
        ///     Removes Bandpasses from SelectedCircuitableContainers/CircuitGridModel
        /// </summary>
        private void UnassociateBandpass()
        {
            // Clears the association of every bandpass on every circuit of each selected
            // container. Null entries are skipped.
            foreach (IAmplifiableVenueItemContainer ircgm in SelectedCircuitableContainersModels)
            {
                if (ircgm != null)
                {
                    foreach (ICircuit ic in ircgm.GetCircuits())
                    {
                        foreach (IBandpass ib in ic.Bandpasses)
                        {
                            BandpassHelper.ClearBandpassAssociation(ib, _events);
                            base.UnselectAll();
                        }
                    }
                }
            }
        }

        private void CheckAndDisplayDPDAEducationDialog(ICollectionViewModel collectionVM)
        {
            // Returns at once when the DPDA education has already been seen or no collection is
            // given.
            if (!TeltaNexApplication.HaveNotAlreadySeenDPDA || collectionVM == null)
                return;

            // The preference container must implement IPMSupportOptions. Its Prefs are read for
            // each item.
            IPMSupportOptions pmSupportPrefs = _prefContainer as IPMSupportOptions;
            TelnetLog.Assert(pmSupportPrefs != null);
            foreach (IVenueObject iVenueObj in collectionVM.Items)
            {
                IVenueItem venueItem = collectionVM.Model.GetByElementKey(iVenueObj.Key);
                IBasicDeviceInfo bdi = venueItem as IBasicDeviceInfo;
                IPMPreferences pmPrefs = pmSupportPrefs.Prefs as IPMPreferences;
                // The dialog appears for the first powered speaker found, and only while the
                // ShowDPDAEducation preference is on. Clearing the application flag and breaking
                // limits it to one dialog, and later calls return early.
                if (pmPrefs != null && pmPrefs.ShowDPDAEducation && bdi != null && SpeakerModel.IsPoweredSpeaker(bdi.Model))
                {
                    _windowGovernor.ShowDialog(_dpdaEducationDialog);
                    TeltaNexApplication.HaveNotAlreadySeenDPDA = false;
                    break;
                }
            }
        }

        private void MatchAndSynchronize(bool send)
        {
            // Takes a list snapshot of all venue devices before the loop, which can match devices.
            List<IVenueDevice> venueDevices = NodeCollectionManager.Instance.Root.AllVenueDevices.ToList();
            List<INode> nodesToQueryWithChildren = new List<INode>();
            foreach (IVenueDevice venueDevice in venueDevices)
            {
                INode nodeVersionIVenueDevice = venueDevice as INode;
                IAddressableDevice adVenueDevice = venueDevice as IAddressableDevice;
                // Only offline devices that are both addressable and nodes are candidates. Devices
                // already online are left alone.
                if (adVenueDevice != null && nodeVersionIVenueDevice != null && nodeVersionIVenueDevice.Online == false)
                {
                    IDetectedNode detectedNode = _dm.GetOnlineNode(adVenueDevice.Address);
                    if (detectedNode != null)
                    {
                        // A detected node reporting a non-empty admin password is logged as access
                        // controlled and never matched.
                        if (!MD5HashPassword.IsEmpty(detectedNode.AdminPassword))
                        {
                            TeltaNexLog.Log(detectedNode.NodeAddress, logType.Error, logCategory.Communication,
                                logPriority.Low, DateTime.Now, "Access Control",
                                "Device " + detectedNode.ClassName + " (" + detectedNode.Name + ") is access controlled." +
                                Environment.NewLine + "Please visit System Architect and disable access control for the Venue." + Environment.NewLine +
                                detectedNode.NetInfo);
                            continue;
                        }
                        // A rack device is not matched to a detected tray, or a tray to a detected
                        // rack. Every other pairing of container types goes on to the class-name
                        // check.
                        if ( (venueDevice.Parent.ContainerType == DeviceContainerType.RACK
                              && detectedNode.VenueData.ContainerType == DeviceContainerType.TRAY)
                            ||
                            (venueDevice.Parent.ContainerType == DeviceContainerType.TRAY
                              && detectedNode.VenueData.ContainerType == DeviceContainerType.RACK)
                           )
                        {
                            continue;
                        }
                        // Matching requires equivalent class names. The node is queued for sync
                        // only if it reports IsMatched after MatchDevice.
                        if (NodeCollectionManager.Instance.IsEquivalentClassName(detectedNode.ClassName, venueDevice.ClassName))
                        {
                            NodeCollectionManager.Instance.MatchDevice(adVenueDevice.Address, true);
                            INode node = NodeCollectionManager.Instance.GetByHiQnetAddress(adVenueDevice.Address);
                            if (node != null && node.IsMatched)
                            {
                                nodesToQueryWithChildren.Add(node);
                            }
                        }
                    }
                }
            }

            // Sync runs in a second pass, after all matching is done. Nodes without a
            // request-sending state machine are skipped.
            foreach (INode node in nodesToQueryWithChildren)
            {
                IRequestSendingStateMachine networkSynchronizer =
                    _syncMediator.FindDeviceStateMachine(node.Address) as IRequestSendingStateMachine;
                if (networkSynchronizer != null)
                {
                    SyncDeviceConfiguration(networkSynchronizer, send);
                }
            }

            // The firmware check runs on every call, even when nothing was matched.
            _pmGoOnlineVerification.CheckIfFirmwareAllowsUsOnline();
        }

        private void SyncDeviceConfiguration(IRequestSendingStateMachine networkSynchronizer, bool send)
        {
            // Exactly one direction runs per call: Send when the flag is true, otherwise Receive.
            if (send)
            {
                networkSynchronizer.Send();
                return;
            }
            networkSynchronizer.Receive();
        }

        private bool IsConflictPresent
        {
            get
            {
                // OfType keeps only Node values. The loop returns true at the first node whose
                // detected online counterpart at the same address has a non-equivalent class name.
                // Nodes with no online counterpart do not count as conflicts.
                foreach (Node node in NodeCollectionManager.Instance.FlatNodes.Values.OfType<Node>())
                {
                    if (node != null)
                    {
                        IDetectedNode foundToOnlineNode = _dm.GetOnlineNode(node.Address);

                        if (foundToOnlineNode != null && !NodeCollectionManager.Instance.IsEquivalentClassName(foundToOnlineNode.ClassName, node.ClassName))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        ///     Telling selected tabcontrol buttons to to refresh their Can... flag.
        /// </summary>
        private void NotifyOnlineControlModes()
        {
            // These six flags gate the workflow tabs. Each refresh makes bound buttons re-read
            // their Can... value.
            NotifyOfPropertyChange(() => CanOpenEditGroups);
            NotifyOfPropertyChange(() => CanOpenSelectInputSources);
            NotifyOfPropertyChange(() => CanOpenTestSystem);
            NotifyOfPropertyChange(() => CanOpenTuneSystem);
            NotifyOfPropertyChange(() => CanOpenRunShow);
            NotifyOfPropertyChange(() => CanOpenMeasurementMode);
        }

        /// <summary>
        /// Restores the default display: bandpasses visible and both speaker and rack indications
        /// set to CircuitType.
        /// </summary>
        private void ResetBandpassAndCircuitType()
        {
            ShowBandpasses = true;
            SpeakerCircuitTypeShown = CircuitIndications.CircuitType;
            RackCircuitTypeShown = CircuitIndications.CircuitType;
        }

        private PMComponents.LACWrapper CreateLACWrapper(IConfigByLAC source, List<SpeakerModel> devicesInOtherCols)
        {
            // Every wrapper gets this surface as its host together with the shared delete
            // container, product info and event aggregator.
            return new PMComponents.LACWrapper(source, this, _deleteContainer, _prodInfo, devicesInOtherCols, _events);
        }

        private bool AddRackFromToolBox(IProductInfo productInfo, Point dropPoint, IVenueElementKey key, IVenueElementKey containerKey, QuantityItem<IProductInfo> actualItem,  ref IDeviceCreationSettings creationSettings, IPMSupportOptions pmSupportPref, ref ICollectionViewModel collectionViewModel)
        {
            // A composite product adds three racks, one for each of ChildDevices[0] to [2]. Any
            // other product adds one.
            int addRackCnt = productInfo.IsComposite ? 3 : 1;
            bool compositeRack = productInfo.IsComposite;
            ushort addr = 0;
            IPMPreferences pmPrefs = pmSupportPref.Prefs as IPMPreferences;
            int addressRequestCount;
            // Addresses are requested only when the preference is on. A RACK container asks for
            // one address per rack (3 or 1), any other type for the item quantity. A cancelled
            // request returns false before any collection is created, and addr stays 0 when the
            // preference is off.
            if (pmPrefs != null && pmPrefs.SpecifyHiQnetAddOnAutoAmp)
            {
                addressRequestCount = productInfo.ContainerType == DeviceContainerType.RACK ? addRackCnt : actualItem.Quantity;
                if (!GetUserAddressing(addressRequestCount, ref addr))
                    return false;
            }

            // The collection model and view model are created once, before the loop, and every
            // rack is added into them.
            INodeCollection collectionModel = CollectionModel(containerKey,
                    productInfo.ContainerType, key, null, dropPoint);

            collectionViewModel = CollectionViewModel(containerKey, collectionModel, dropPoint);

            for (int i=0;i<addRackCnt;i++)
            {
                if (compositeRack)
                {
                    // Each child class name is resolved to its own product info and added as a new
                    // single item. With addresses on, child i starts at addr + i, so addr 20 gives
                    // 20, 21 and 22. If a child's info is not found, the item from the previous
                    // iteration (or the original for i = 0) is added again.
                    IProductInfo curPdctInfo = _prodInfo.GetProdInfoFromClassName(productInfo.ChildDevices[i]);
                    if (curPdctInfo != null)
                    {
                        actualItem = new QuantityItem<IProductInfo>(curPdctInfo);
                        if (pmPrefs != null && pmPrefs.SpecifyHiQnetAddOnAutoAmp)
                            actualItem.StartNodeAddress = (ushort)(addr + i); 
                    }
                }
                else
                    actualItem.StartNodeAddress = addr;

                bool didAdd = collectionViewModel.AddProducts(actualItem, false,
                    ref creationSettings, Foundation.General.ToDrawingPoint(dropPoint));
                // A failed add calls Remove on the collection view model with both flags true and
                // returns false without trying the remaining racks.
                if (!didAdd)
                {
                    Remove(collectionViewModel, true, true);
                    return false;
                }
            }
            return true;
        }

        private void SetGoOnlineBackGround()
        {
            // Looks up the GoOnline tool in the Production tab's Run group. Without it, nothing
            // happens.
            var goOnline = _composer.FindControl(RibbonTabs.Production, RibbonGroups.Run, "GoOnline") as RadioButtonTool;
            if(goOnline == null) return;

            Border border = goOnline.VisualTree().FindChild<Border>();
            // Only the first Border child named "Border" is recolored: half-transparent green
            // during NetworkSync or CommissioningSync, otherwise transparent.
            if (border != null && border.Name.Equals("Border"))
            {
                if(_stateMachine.IsInMode(PMPreShowWorkflow.NetworkSync) ||
                       _stateMachine.IsInMode(PMPreShowWorkflow.CommissioningSync))
                {
                    border.Background = new SolidColorBrush(Color.FromArgb(125, 0, 255, 0));
                }
                else
                {
                    border.Background = new SolidColorBrush(Colors.Transparent);
                }
            }
        }

        private bool AddSpeakersFromToolBox(IProductInfo productInfo,
                        IList<IVenueObject> collectionViewModelList,
                        Point dropPoint, IVenueElementKey key, IVenueElementKey containerKey,
                        QuantityItem<IProductInfo> actualItem, ref IDeviceCreationSettings creationSettings,
                        bool suppressReAdrressing, IPMSupportOptions pmSupportPref, ref ICollectionViewModel collectionViewModel, bool addSpeakersToEmptyArrayFromLAC)
        {
            ushort addr = 0;
            // The container type of the target collection replaces any earlier choice before the
            // empty-list check below reads it.
            _collectionFactory.SpeakerContainers = GetModelContainer(NodeCollectionManager.Instance.GetByElementKey(containerKey) as INodeCollection);

            string suggestedName = null;
            bool isNewContainer = false;
            // A new container is chosen only for a non-null, empty object list when the target
            // gives no valid container type. The special speaker models get a Stand and generic
            // products an AdHoc. Anything else asks the user, and a false or null result aborts
            // before anything is created.
            if (collectionViewModelList != null &&
                        collectionViewModelList.Count == 0 &&
                        _collectionFactory.SpeakerContainers == SpeakerContainers.Invalid)
            {
                var product = new SpeakerModel(productInfo.ProductName);
                if (product.IsVTX_MSeries || product.Model == TELTANEX.VALRIBEX.Storage.Model.VPP100)    //product is VTX M-Series or VPP100
                {
                    _collectionFactory.SpeakerContainers = SpeakerContainers.Stand;
                }
                else if (productInfo.IsGeneric)
                {
                    _collectionFactory.SpeakerContainers = SpeakerContainers.AdHoc;
                }
                else
                {
                    _addContainerVM.SetSpeakers(actualItem.Quantity, productInfo);
                    var dialogResult = _windowGovernor.ShowDialog(_addContainerVM);
                    if (dialogResult == false || dialogResult == null)
                    {
                        return false;
                    }
                    _collectionFactory.SpeakerContainers = _addContainerVM.SelectedContainer;
                }
                // The suggested name is the enum description plus " 1", so a description "X" gives
                // "X 1". It stays null if there is no description.
                suggestedName = EnumHelpers.GetDescription(_collectionFactory.SpeakerContainers);
                if (suggestedName != null) suggestedName += " 1";
                isNewContainer = true;
            }

            // if you are adding a powered speaker, you need to warn the user regarding hiQnet address adjustment
            IPMPreferences pmPrefs = pmSupportPref.Prefs as IPMPreferences;
            // Powered speakers ask for addresses unless readdressing is suppressed or the
            // preference is off. The count is the number of aliased arrays including this one
            // times the quantity, so 2 arrays of 4 speakers request 8. A container that is not a
            // gridded array counts as 1.
            if (!suppressReAdrressing && 
                SpeakerModel.IsPoweredSpeaker(productInfo.ProductName)
                && pmPrefs != null && pmPrefs.SpecifyHiQnetAddOnAutoAmp)
            {
                int arrayCnt = 1;
                IVenueItem venueItem = NodeCollectionManager.Instance.GetByElementKey(containerKey);
                if (venueItem != null)
                {
                    CircuitableGriddedNodeCollection cabinets = venueItem as CircuitableGriddedNodeCollection;
                    if (cabinets != null)
                    {
                        arrayCnt = cabinets.AliasedArraysPlusSelf.Count;
                    }
                }

                int addressRequestCount = arrayCnt * actualItem.Quantity;
                if (!GetUserAddressing(addressRequestCount, ref addr))
                    return false;

                actualItem.StartNodeAddress = addr;
            }

            INodeCollection collectionModel = CollectionModel(containerKey,
                    productInfo.ContainerType, key, suggestedName, dropPoint);

            collectionViewModel = CollectionViewModel(containerKey, collectionModel, dropPoint);
            // A null view model aborts before any template or speaker is added.
            if (collectionViewModel == null)
                return false;

            // Computed before speakers are added, because the decision reads
            // collectionViewModel.Items.Count as it is at this point.
            bool INeedToSetDefaultValuesOfSpeakerArray = CanInitializeDefaultValuesOfSpeakerArray(suppressReAdrressing, collectionViewModel, addSpeakersToEmptyArrayFromLAC);

            // if the container associated with the speakers is new and when the containerVM is created create a speaker template for this array
            // add addnew array template here - then add the child IDs as they get added to collectionVM in the AddSpeakersToContainers .. 
            if (isNewContainer)
            {
                // A master template named after the collection is created, and the view model's
                // key is recorded as its first array child.
                Guid masterTemplateKey = GroupingToolboxViewModel.AddMasterTemplate(collectionModel.Name).GuidId;
                SpeakerTemplate st = GroupingToolboxViewModel.GetTemplate(masterTemplateKey);
                st.ArrayChildrenKeys.Add(collectionViewModel.Key);
            }

            // A failed add returns false and skips the DPDA dialog and the default initialization.
            bool result = AddSpeakersToContainers(productInfo, ref dropPoint, containerKey, actualItem,
                      ref creationSettings, collectionModel, collectionViewModel);
            if(!result)
                return false;

            // DPDA education procedure
            CheckAndDisplayDPDAEducationDialog(collectionViewModel);

            NotifyOfPropertyChange(() => CanOpenAddAmplifiers);

            // collectionModel must be a CircuitableGriddedNodeCollection here, because the
            // initializer dereferences it directly.
            if(INeedToSetDefaultValuesOfSpeakerArray)
                InitializeDefaultValuesOfSpeakerArray(collectionModel as CircuitableGriddedNodeCollection);

            return true;
        }
        
        private void InitializeDefaultValuesOfSpeakerArray(CircuitableGriddedNodeCollection cgnc)
        {
            // The rack template is set first. Then only the four listed product names get preset
            // circuit or subwoofer modes, and other products keep theirs.
            cgnc.RackTemplate = SpeakerArrayHelpers.GetDefaultRackForSpeakerArray(cgnc);

            switch (cgnc.ProductName)
            {
                case VTX_S25_SPEAKER:
                    cgnc.SubMode = SubwooferModes.Separate;
                    cgnc.SubwooferCircuitMode = BasicCircuitModes.Low;
                    break;
                case VTX_V20_SPEAKER:
                    cgnc.TopBoxCircuitMode = BasicCircuitModes.Top;
                    break;
                case VTX_F18S_SPEAKER:
                    cgnc.SubwooferCircuitMode = BasicCircuitModes.Low;
                    break;
                case VT4886_SPEAKER:
                    cgnc.TopBoxCircuitMode = BasicCircuitModes.Top;
                    break;
            }
               

            // The family comes from the first speaker model of the first column, so at least one
            // speaker must exist. Only the ArrayLACH family changes the smallbox mode.
            Family columnFamily = cgnc.GNCSpeakerModels.FirstOrDefault().FirstOrDefault().Family;
            switch (columnFamily)
            {

                case Family.ArrayLACH:
                    cgnc.SmallboxMode = SmallboxModes.SmallboxLow;
                    break;
            }
        }

        private bool CanInitializeDefaultValuesOfSpeakerArray(bool suppressReAdrressing, ICollectionViewModel collectionViewModel, bool addSpeakersToEmptyArrayFromLAC)
        {
            // Adding to an empty array from LAC always initializes defaults.
            if (addSpeakersToEmptyArrayFromLAC)
                return true;

            // Otherwise defaults apply only to an empty collection when readdressing is not
            // suppressed. An empty suppressed collection, a non-empty one or a null view model all
            // give false.
            if (suppressReAdrressing &&
                collectionViewModel != null && collectionViewModel.Items.Count <= 0)
            {
                return false;
            }
            else if (collectionViewModel != null && collectionViewModel.Items.Count <= 0)
            {
                return true;
            }

            return false;
        }
    }
}
