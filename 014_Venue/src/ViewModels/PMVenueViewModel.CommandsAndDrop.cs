/*
 * Handles the venue surface's ribbon commands, their Can* enable checks, and drops onto the
 * surface. Each Open/Show command switches the shared _stateMachine into one or more modes and
 * then sets which circuit indication the rack and speaker visuals display. The Can* properties
 * combine an access-control check with speaker counts, circuit legality and the current selection.
 * Handle(SelectionEvent) stores that selection in _selectedItems, and the selection-based checks
 * read it from there. Drops are routed by payload type: a drop-at object, a toolbox item, or items
 * being moved. The drop point computed in HandleDrop is stored in _droppedPoint and later read by
 * HandleDropAt and FromToolBox.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;


using AccessControl;
using Caliburn.Micro;
using ControlPanels;
using Foundation;
using Foundation.Enumerations;
using Foundation.Events;
using Foundation.Extensions;
using Foundation.Interfaces;
using Foundation.Interfaces.PMComponents;
using Infragistics.Windows.Ribbon;
using TELTANEX.VALRIBEX.Storage;
using Utilities;
using Utilities.ViewModels;
using Venue.Views;
using PMAccessControl;
using PMComponents;
using PMComponents.Interfaces;
using PMComponents.ViewModels;
using PMComponents.Views;

namespace Venue.ViewModels
{
    public partial class PMVenueViewModel : Surface<IVenueObject>, IPMVenueViewModel, IStreamXml, IVenueViewInfo, IHaveDefaultState,
        IVenueDisplayOptions, IReapOnlyOnApplicationClose, IHaveDockingPrecedence, INotifyOfMatchedDeviceCount, IFindDevice,
        IHandle<PMAmplifyEvent>, IHandle<FileNewEvent>, IHandle<CustomCircuitChangedEvent>,IHandle<ISessionChangedMessage>
    {
        /// <summary>
        /// Flattens the surface one level deep. Each collection view model is followed by its
        /// direct Items, and each device view model is added on its own. Top-level items that are
        /// neither a collection nor a device are left out.
        /// </summary>
        public IEnumerable<IVenueObject> AllVenueItems
        {
            get
            {
                // A new list is built on every read, so callers get a snapshot that later changes
                // to Items do not alter.
                var results = new List<IVenueObject>();
                foreach (var item in Items)
                {
                    var collectionVM = item as ICollectionViewModel;
                    var deviceVM = item as IDeviceViewModel;

                    if (collectionVM != null)
                    {
                        results.Add(collectionVM);
                        results.AddRange(collectionVM.Items);
                    }

                    if (deviceVM != null)
                    {
                        results.Add(deviceVM);
                    }
                }
                return results;
            }
        }

        public bool IsRubberbanding
        {
            // Reports whether the canvas is in a lasso drag rather than tracking that state here.
            get { return _canvas.IsLassoSelection; }
        }

        public void OpenAddArrayTemplates()
        {
            // Enters the add-load-device design mode and shows container indications on both rack
            // and speaker visuals.
            _stateMachine.ChangeMode(PMOfflineDesign.AddLoadDevice);
            RackCircuitTypeShown = CircuitIndications.SpeakerContainer;
            SpeakerCircuitTypeShown = CircuitIndications.SpeakerContainer;
        }

        public bool CanOpenAddArrayTemplates
        {
            get { return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.AddRackTemplate); }
        }

        public void GoOnline()
        {
            // The preshow workflow is set to Design and then online control enters matching devices
            // (the program is then online) before mute protection is changed, so going online
            // starts from a known mode.
            _stateMachine.ChangeMode(PMPreShowWorkflow.Design);
            _stateMachine.ChangeMode(PMOnlineControl.MatchingDevices);

            MuteMediator.Instance.IsMuteProtectionEnabled = false;
            _stateMachine.ChangeMode(PMMuteProtection.PreventSoundAcrossApplication);
            // Protection already on enters no mode, so the mediator reads it back.
            MuteMediator.Instance.IsMuteProtectionEnabled = _stateMachine.IsInMode(PMMuteProtection.Active);

            RackCircuitTypeShown = CircuitIndications.RackMute;
            SpeakerCircuitTypeShown = CircuitIndications.None;
            if (!NodeCollectionManager.Instance.IsNetworkActive())
            {
                NodeCollectionManager.Instance.LocateOff();
                NodeCollectionManager.Instance.StartNetwork();
            }
        }

        public bool CanGoOnline
        {
            get
            {
                // Checked first so that VenueNodeCount is never read from a missing manager.
                if (NodeCollectionManager.Instance == null)
                    return false;

                // Every condition must hold. For example, a venue with speakers and nodes but no
                // amplified containers, or with one container flagged as illegally circuited,
                // keeps Go Online disabled.
                return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.OnlineSwitch)
                    && _prefContainer.OkToStartNetworking && !_speakerTuningMediator.HasOldTuningData
                    && NodeCollectionManager.Instance.VenueNodeCount > 0
                    && HasAmplifiedContainers
                    && AllContainersHaveLegalCircuits;
            }
        }

        public bool CanAmplifySelection
        {
            get
            {
                // Access control is checked before the selection is examined.
                if (!PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.AmplifySelection))
                {
                    return false;
                }

                bool result = false;
                // An empty or missing selection disables the command.
                if (_selectedItems == null || !_selectedItems.Any())
                {
                    return false;
                }

                // Selected items that are not circuitable containers are skipped. The first
                // container that fails the test ends the loop with false. A selection holding only
                // non-container items also returns false, because result starts false.
                foreach (var item in _selectedItems)
                {
                    var container = item as ICircuitableContainerViewModel;
                    if (container != null)
                    {
                        var vm = container.Model as IAmplifiableVenueItemContainer;
                        // A container passes only if it holds passive devices and its model is
                        // amplifiable with an unassociated bandpass. For example, with two
                        // selected containers where the second has no unassociated bandpass, the
                        // result is false even though the first passes.
                        if (container.ContainsPassiveDevices
                            && (vm != null && vm.HasUnassociatedBandpass
                                && vm.CanBeAmplified && vm.CanBeGenericAmplified))
                        {
                            result = true;
                        }
                        else
                        {
                            result = false;
                            break;
                        }
                    }
                }

                return result;
            }
        }

        public void AmplifySelection()
        {
            _associateAmpsUtility.AssociateSelectedContainers();
            // Association changes whether bandpasses remain unassociated, so the enable state is
            // re-raised after amplifying.
            NotifyOfPropertyChange(() => CanAmplifySelection);
        }

        public bool CanOpenAddAmplifiers
        {
            get
            {
                return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.AddAmplifier)
                    && _speakerAndAmpCounter.VenueSpeakerCount > 0 && AllContainersHaveLegalCircuits;
            }
        }

        public void OpenAddAmplifiers()
        {
            // The function mode is reset to None before the amplifier design mode is entered.
            _stateMachine.ChangeMode(PMModeFunctions.None);
            _stateMachine.ChangeMode(PMOfflineDesign.AddAmplifier);

            SpeakerCircuitTypeShown = CircuitIndications.SpeakerContainer;
            RackCircuitTypeShown = CircuitIndications.SpeakerContainer;
        }

        private bool CanAssociateAmplifiers()
        {
            // Needs at least one item of a crossover, electronic crossover, equalizer or
            // power-protection type. An empty _items list therefore gives false.
            var hasAmplifables = _items.Any(d =>
                d.ContainerType == DeviceContainerType.CrossOver
                || d.ContainerType == DeviceContainerType.ElectronicCrossOver
                || d.ContainerType == DeviceContainerType.Equalizer
                || d.ContainerType == DeviceContainerType.PowerProtection);

            // Also needs at least one loudspeaker or mic item.
            var hasPassives = _items.Any(d => d.ContainerType == DeviceContainerType.LoudSpeaker
                                              || d.ContainerType == DeviceContainerType.Mic);

            return hasAmplifables && hasPassives && AllContainersHaveLegalCircuits;
        }


        public bool AllContainersHaveLegalCircuits
        {
            get
            {
                // All() over no circuitable containers is true, so a venue with none counts as
                // legal.
                return _items.OfType<ICircuitableContainerViewModel>().All(vm => !vm.HasIllegalCircuitingConfiguration);
            }
        }

        public bool CanSetSpeakerTunings
        {
            get
            {
                // Requires at least one speaker in the venue and at least one amplified container.
                return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.SpeakerTunings)
                    && _speakerAndAmpCounter.VenueSpeakerCount > 0 && HasAmplifiedContainers;
            }
        }

        public void SetSpeakerTunings()
        {
            // Enters speaker tuning and further-explore device mode, then shows speaker levels on
            // speakers and containers on racks.
            _stateMachine.ChangeMode(PMOfflineDesign.TuneSpeakers);
            _stateMachine.ChangeMode(PMDeviceMode.FurtherExplore);
            SpeakerCircuitTypeShown = CircuitIndications.SpeakerLevelView;
            RackCircuitTypeShown = CircuitIndications.SpeakerContainer;
        }

        public bool CanOpenAddSpeakers
        {
            get { return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.AddSpeaker); }
        }

        public void OpenAddSpeakers()
        {
            // As with OpenAddAmplifiers, the function mode is cleared before the design mode is
            // entered.
            _stateMachine.ChangeMode(PMModeFunctions.None);
            _stateMachine.ChangeMode(PMOfflineDesign.AddPassiveDevices);

            RackCircuitTypeShown = CircuitIndications.SpeakerContainer;
            SpeakerCircuitTypeShown = CircuitIndications.SpeakerContainer;
        }

        public void DisconnectChannels()
        {
            //Unassociate wholly selected container
            var circuitable = _selectedItems.OfType<ICircuitableContainerViewModel>().ToList();

            // If no association is selected, the whole-container path is taken. Otherwise selected
            // containers take priority over individually selected bandpasses.
            if (!HasAssociationAndSelected(circuitable))
            {
                 UnassociateBandpass();
            }
            else
            {
                if (circuitable.Count > 0)
                {
                    UnassociateBandpass();
                }
                else
                {
                    //Unassociate all selected bandpasses
                    var bandpasses =
                            GetAllBandpasses().Where(bp => bp.IsAssociated && bp.IsSelected).ToList();

                    foreach (var bp in bandpasses)
                    {
                        BandpassHelper.ClearBandpassAssociation(bp, _events);
                        UnselectAll();
                    }
                }

                if (IsAnyRackSelectedOnVenue)
                {
                    // The selected rack bandpasses are collected first, because UnselectAll after
                    // the first one clears the selection of the rest. Null entries are skipped.
                    foreach (var rackbp in GetAllRackBandpass().Where(bp => bp != null && bp.IsSelected).ToList())
                    {
                        BandpassHelper.ClearBandpassAssociation(rackbp, _events);
                        UnselectAll();
                    }
                }
            }

            // Disconnecting changes both which channels can be disconnected and whether any
            // container stays amplified for tuning.
            NotifyOfPropertyChange(() => CanDisconnectChannels);
            NotifyOfPropertyChange(() => CanSetSpeakerTunings);
        }

        public bool CanDisconnectChannels
        {
            get
            {
                // Only available in the add-amplifier design mode; in every other mode the command
                // stays disabled.
                if (_stateMachine.IsInMode(PMOfflineDesign.AddAmplifier) && _selectedItems != null)
                {
                    var circuitable = _selectedItems.OfType<ICircuitableContainerViewModel>().ToList();

                    // Requires a wholly selected container or a selected association. It is
                    // blocked when any selected container has powered speakers or any selected
                    // associated bandpass is a powered-speaker bandpass.
                    if ((IsWholeContainerSelected(circuitable)
                        || HasAssociationAndSelected(circuitable))
                        && !circuitable.Any(c => c.HasPoweredSpeakers) && !GetAllAssociatedBandpasses().Any(
                          bp => bp.IsSelected && (bp is PoweredSpeakerBandpass)))
                        return true;
                    else
                        return false;
                }
                return false;
            }
        }

        public bool CanOpenEditGroups
        {
            get
            {
                // Shares the online-control precondition with the other online commands, plus its
                // own access right.
                return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.EditGroups)
                && CanOpenOnlineControlModes;
            }
        }

        public void OpenEditGroups()
        {
            // Enters group editing and further-explore mode, then shows rack mute on racks and
            // speaker levels on speakers.
            _stateMachine.ChangeMode(PMOnlineControl.EditGroups);

            _stateMachine.ChangeMode(PMDeviceMode.FurtherExplore);
            RackCircuitTypeShown = CircuitIndications.RackMute;
            SpeakerCircuitTypeShown = CircuitIndications.SpeakerLevelView;
        }

        public bool CanOpenSelectInputSources
        {
            get
            {
                return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.EditInputSource)
                && CanOpenOnlineControlModes;
            }
        }

        public void OpenSelectInputSources()
        {
            // Unlike ShowSelectInputSources, this enters three modes but leaves the circuit
            // indications unchanged.
            _stateMachine.ChangeMode(PMOnlineControl.SelectInputSources);
            _stateMachine.ChangeMode(PMModeFunctions.EditInputSources);
            _stateMachine.ChangeMode(PMDeviceMode.FurtherExplore);
        }

        public void ShowSelectInputSources()
        {
            _stateMachine.ChangeMode(PMModeFunctions.EditInputSources);
            SpeakerCircuitTypeShown = CircuitIndications.InputSources;
            RackCircuitTypeShown = CircuitIndications.RackMute;
        }

        public void ShowInputMeters()
        {
            // Meter type and attribute are set on the shared MeterControlsCreationHelper instance,
            // not on this view model.
            _stateMachine.ChangeMode(PMModeFunctions.ShowMeters);
            MeterControlsCreationHelper.Instance.MeterType = MeterTypes.Input;
            MeterControlsCreationHelper.Instance.MeterAttribute = MeterAttributes.Normal;
            SpeakerCircuitTypeShown = CircuitIndications.InputMeters;
            RackCircuitTypeShown = CircuitIndications.RackMute;
        }

        public void ShowInputPriortyStatus()
        {
            // Like the other Show* commands, this keeps racks on the rack-mute indication and
            // changes only what speakers display.
            _stateMachine.ChangeMode(PMModeFunctions.ShowPriorityState);
            SpeakerCircuitTypeShown = CircuitIndications.InputPriorityState;
            RackCircuitTypeShown = CircuitIndications.RackMute;
        }

        public void ShowAESStatus()
        {
            _stateMachine.ChangeMode(PMModeFunctions.ShowAESStatus);
            SpeakerCircuitTypeShown = CircuitIndications.AESStatus;
            RackCircuitTypeShown = CircuitIndications.RackMute;
        }

        public void ShowAESTrims()
        {
            _stateMachine.ChangeMode(PMModeFunctions.ShowAESTrims);
            SpeakerCircuitTypeShown = CircuitIndications.AESTrims;
            RackCircuitTypeShown = CircuitIndications.RackMute;
        }

        public bool CanOpenTestSystem
        {
            get
            {
                return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.TestSystem)
                    && CanOpenOnlineControlModes;
            }
        }

        public void OpenTestSystem()
        {
            // Test and tune both enter the test-system function mode and apply the same test
            // indications. They differ only in the online-control mode: Test here, Configuration
            // in OpenTuneSystem.
            _stateMachine.ChangeMode(PMModeFunctions.TestSystem);
            _stateMachine.ChangeMode(PMOnlineControl.Test);
            SetCircuitIndicationToTestMode();
        }

        public bool CanOpenTuneSystem
        {
            get
            {
                return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.SpeakerTestTuning)
                    && CanOpenOnlineControlModes;
            }
        }

        public void OpenTuneSystem()
        {
            _stateMachine.ChangeMode(PMModeFunctions.TestSystem);
            _stateMachine.ChangeMode(PMOnlineControl.Configuration);
            SetCircuitIndicationToTestMode();
        }

        public bool CanOpenMeasurementMode
        {
            // Unlike the other online commands, this one has no access-control check of its own.
            get { return CanOpenOnlineControlModes; }
        }

        [RibbonComposition("Measurement", RibbonTabs.PMMode, RibbonGroups.PMMeasurement, 0, ToolType.Button, RibbonToolSizingMode.ImageAndTextLarge, "Measurement")]
        public void OpenMeasurementMode()
        {
            _stateMachine.ChangeMode(PMMainWorkflow.Measurement);
            var grpToolboxVm = IoC.Get<IGroupingToolboxViewModel>() as GroupingToolboxViewModel;
            var window = ServiceLocator.Instance.GetService<IWindowGovernor>();

            // The grouping tree is set up only if the toolbox resolves to the concrete
            // GroupingToolboxViewModel, has VenueGroups, and a window governor exists. Otherwise
            // only the mode change and the tab selection take effect.
            if (grpToolboxVm != null && grpToolboxVm.VenueGroups != null && window != null)
            {
                grpToolboxVm.InitializeTree();

                // Hides this surface and shows the grouping toolbox in its place.
                window.Hide(this, null);
                window.Show(grpToolboxVm, null, null);

                // Looks up the group named exactly "Venue" with a case-sensitive match. If found,
                // it is marked selected and the tree is told about the change explicitly.
                var groupTemplateViewModel = grpToolboxVm.VenueGroups.Find(d => d.Name.Equals("Venue"));

                if (groupTemplateViewModel != null)
                {
                    groupTemplateViewModel.IsSelected = true;
                    grpToolboxVm.ManualTreeSelectionChange(groupTemplateViewModel);
                }
            }

            _composer.SelectTab(RibbonTabs.Measurement);
        }

        public bool CanOpenRunShow
        {
            get
            {
                return PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.RunShow) &&
                       CanOpenOnlineControlModes;
            }
        }

        public void OpenRunShow()
        {
            // Keyboard handling, event publication and canvas selection are suspended while the
            // run-show modes are entered, and restored when the using block disposes.
            using (new SuspendAction(SuspendAction.SuspendActionType.Keyboard |
                                     SuspendAction.SuspendActionType.EventPublication |
                                     SuspendAction.SuspendActionType.CanvasSelection |
                                     SuspendAction.SuspendActionType.Canvas))
            {
                _stateMachine.ChangeMode(PMRunShow.Show);

                // Sound-prevention mute protection is entered only for users allowed to unmute all
                // for launch.
                if (PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.UnmuteAllForLaunch))
                    _stateMachine.ChangeMode(PMMuteProtection.PreventSound);

                _composer.SelectTab(RibbonTabs.RunShow);
                _stateMachine.ChangeMode(PMDeviceMode.FurtherExplore);
                _stateMachine.ChangeMode(PMSoloMode.Deselect);
            }
        }

        public void AutoMatchSend()
        {
            // The flag is set before matching starts. Send passes true to MatchAndSynchronize and
            // receive passes false.
            IsAutoMatchPressed = true;
            MatchAndSynchronize(true);
            NotifyOnlineControlModes();
        }

        public void AutoMatchReceive()
        {
            IsAutoMatchPressed = true;
            MatchAndSynchronize(false);
            NotifyOnlineControlModes();
        }

        public void ShowNetSetter()
        {
            // Launches the NetSetter executable from the application's startup folder.
            ProcessStarter.StartProcess(System.Windows.Forms.Application.StartupPath, "HiQnet NetSetter.exe","HiQnet NetSetter");
        }

        public void SetNetworkConnections()
        {
             ((IPMSupportOptions)_prefContainer).PMPrefs.OpenNetworkAdapter = true;
          
            IPMApplicationMenuViewModel viewModel = _applicationOptionsDlgFactory.CreateViewModel<IPMApplicationMenuViewModel>() as IPMApplicationMenuViewModel;
            viewModel.Options();
        }

        public void GoOnlineAutoMatchRunShow(bool receive)
  
        {
            // Both sync events are reset before GoOnline starts the network, so the waits below
            // are for signals raised during this run.
            _pmNetworkSyncEvents.ResetSyncInitializationEvent();
            _pmNetworkSyncEvents.ResetDeviceSyncCompletionEvent();
            // The whole sequence blocks the calling thread, so a wait cursor and window disabling
            // are held until it finishes.
            using (new DisablingWindowWaitCursor(_events))
            {
                GoOnline();
                _pmNetworkSyncEvents.WaitForSyncInitialization();
                // When a conflict is present, matching and run show are skipped, but
                // MatchingDevices is still cleared below.
                if (!IsConflictPresent)
                {
                    if (receive)
                    {
                        AutoMatchReceive();
                    }
                    else
                    {
                        AutoMatchSend();
                    }
                    
                    // A fixed one-second pause separates the auto-match from opening run show.
                    Thread.Sleep(1000);
                    OpenRunShow();
                    // Completion is published only after device sync has signalled.
                    _pmNetworkSyncEvents.WaitForDeviceSyncCompletion();
                    _events.Publish(new PMOpenForControlSyncCompleteEvent());
                }
            }
           // Cleared outside the using block, on both the conflict and the normal path.
           NodeCollectionManager.Instance.MatchingDevices = false;
        }

        public override void Handle(ModelSupportMessage message)
        {
            // Delete looks the visual up by key. SingleOrDefault yields null when no item matches
            // and throws when more than one does. Non-child visuals are not removed by this
            // override.
            if (message.Action == SurfaceAction.Delete)
            {
                var key = ((IHaveKey<IVenueElementKey>)message.Model).Key;

                //We can't use the collection index of the visual because the ordering of items in the venue
                //could differ (see the "ChannelIndex" comparer. . . 
                var foundVisual = (from o in Items
                                   where o.Key.Equals(key)
                                   select o).SingleOrDefault();

                if (foundVisual is IContainerChild)
                {
                    //We should not attempt to delete any container children 
                    //because doing so will result in infinite event loops where
                    //the container model says one of its children has been deleted
                    //which will result in that child removing itself from the surface
                    //which will result in a surface deleted event etc etc.
                    Remove(foundVisual, false, false);
                }
            }
            else if (message.Action == SurfaceAction.Create)
            {
                // Device models get a view model from the factory, bound to this surface and added
                // to Items. Other created models go to the base handler, and actions other than
                // Delete and Create are ignored.
                var device = message.Model as IVenueDevice;

                if (device != null)
                {
                    var visual = _vmFactory.Create(device, this);
                    Items.Add(visual);
                }
                else
                {

                    base.Handle(message);
                }
            }
        }

        public override void Handle(SelectionEvent message)
        {
            // The selection is stored before base handling and the ribbon refresh, so the
            // selection-based Can* checks read the new selection. An event with no items stores
            // null.
            _selectedItems = message.SelectedItems != null ? message.SelectedItems.OfType<IVenueObject>() : null;
            base.Handle(message);
            NotifyRibbonButtons();
        }

        public void Handle(ISessionChangedMessage message)
        {
            // Most of these checks call PMAccessControlHelper, so each is re-raised so that the
            // ribbon re-queries them for the new session.
            NotifyOfPropertyChange(() => CanOpenAddArrayTemplates);
            NotifyOfPropertyChange(() => CanOpenAddSpeakers);
            NotifyOfPropertyChange(() => CanOpenAddAmplifiers);
            NotifyOfPropertyChange(() => CanSetSpeakerTunings);
            NotifyOfPropertyChange(() => CanAmplifySelection);
            NotifyOfPropertyChange(() => CanGoOnline);
            NotifyOfPropertyChange(() => CanOpenEditGroups);
            NotifyOfPropertyChange(() => CanOpenSelectInputSources);
            NotifyOfPropertyChange(() => CanOpenTestSystem);
            NotifyOfPropertyChange(() => CanOpenTuneSystem);
            NotifyOfPropertyChange(() => CanOpenRunShow);
            NotifyOfPropertyChange(() => CanOpenMeasurementMode);
        }

        public override void HandleDragEnter(DragEventArgs e)
        {
            //We store the drag enter mousekeystate because we need the mouse keystate when dropping
            //but that gets reset on mouse-up. . . 
            _dragMousekeyState = e.KeyStates;
        }

        /// <summary>
        /// Returns the data format name under which the payload implements
        /// IDropAt&lt;ContainerPanelViewModel&gt; from PMComponents, or null. HandleDrop treats
        /// null as "not a drop-at payload".
        /// </summary>
        public static string DropAtType(IDataObject data)
        {
            String type;
            if (TeltaNexCommon.DoesIObjectDataImplementInterface(data, typeof(IDropAt<ContainerPanelViewModel>).ToString(),
                "PMComponents", out type))
            {
                return type;
            }

            return null;
        }

        private void HandleDropAt(IDataObject data, string dataFormatType)
        {
            // Drops at _droppedPoint, so HandleDrop must set that point before calling this. A
            // payload of another type drops nothing, but the ribbon is still refreshed.
            var dropAt = data.GetData(dataFormatType) as IDropAt<ContainerPanelViewModel>;
            if (dropAt != null)
            {
                dropAt.DropAt(_droppedPoint, this);
            }
            NotifyRibbonButtons();
        }

        public override void HandleDragOver(DragEventArgs e)
        {
        }

        public override void HandleDrop(DragEventArgs e)
        {
            // Converts the canvas position into surface coordinates by adding OffsetFromOrigin.
            // Both the drop-at and toolbox paths read this field.
            _droppedPoint = e.GetPosition(_canvas) + OffsetFromOrigin;

            // Order of checks: a drop-at payload returns early; then a toolbox item; then
            // container children moved without Ctrl; then items of one container type, handled by
            // the base class.
            var ddaType = DropAtType(e.Data);
            if (ddaType != null)
            {
                HandleDropAt(e.Data, ddaType);
                NotifyRibbonButtons();
                _events.Publish(new UpdateRibbonMessage(RibbonGroups.Window));
                return;
            }

            //Handle an item from the toolbox being dropped onto the surface
            var toolboxItem = e.Data.GetData(typeof(DeviceToolboxItem)) as DeviceToolboxItem;

            //if we are moving items within the surface, do not open up the dialog
            //instead the most common and basic user expectation is to move
            var movingItems = 
                e.Data.GetData(typeof(List<IMovable>)) as List<IMovable>;

            if (toolboxItem != null)
            {            
                    // The key state is copied into a local because FromToolBox runs later through
                    // BeginInvoke, and _dragMousekeyState is overwritten with the drop key state
                    // at the end of this method.
                    var keystate = _dragMousekeyState;
                    Action fromToolBox = delegate { FromToolBox(toolboxItem, keystate); };
                    var dispatcher = Application.Current.Dispatcher;
                    // With no dispatcher the toolbox item is not added, yet the event is still
                    // marked handled.
                    if (dispatcher != null)
                    {
                        dispatcher.BeginInvoke(fromToolBox);
                    }
                    e.Handled = true;
            }
            else if ((movingItems != null && movingItems.Count > 0 && AreAllContainerChildren(movingItems))
                && ((e.KeyStates & DragDropKeyStates.ControlKey) != DragDropKeyStates.ControlKey))
            {
                // The target is taken from the topmost drag adorner rather than the mouse
                // position, offset into surface coordinates.
                var mouseDropPoint = _canvas.GetTopMostDragAdorner().Location + OffsetFromOrigin;
                e.Handled = MoveDevicesToNewContainer(movingItems, mouseDropPoint);
            }
            else if (movingItems != null && AreAllHavingSameContainerType(movingItems))
            {
                //a. when we are cutting and pasting. . .
                //b. When the user has just opened up the application, cut and pasted shifts the surface origin
                var copiedFromSameSurface = _isCopiedOrCutFromSameSurface;
                var copiedOrCutAfterAppStart = _isCopiedOrCutAfterAppStart;
                _isCopiedOrCutFromSameSurface = _isCopiedOrCutAfterAppStart = true;
                base.HandleDrop(e);
                _isCopiedOrCutFromSameSurface = copiedFromSameSurface;
                _isCopiedOrCutAfterAppStart = copiedOrCutAfterAppStart;

            }
            // Overwrites the drag-enter key state with the state at drop time.
            _dragMousekeyState = e.KeyStates;
            NotifyRibbonButtons();
        }

        private bool FromToolBox(IDeviceToolboxItem toolboxItem, DragDropKeyStates keystate)
        {
            if (toolboxItem != null)
            {
                // The switch compares exact enum values, so combined states such as left button
                // plus Ctrl match no case and return true without adding. Right-button drops also
                // add nothing.
                switch (keystate)
                {
                    case DragDropKeyStates.RightMouseButton:
                        break;
                    case DragDropKeyStates.LeftMouseButton:
                        // A left-button drop adds devices at the stored drop point and zooms to
                        // fit only when something was added. The return value is discarded by the
                        // dispatcher delegate.
                        var added = AddDevicesFromToolbox(toolboxItem, _droppedPoint);
                         if (added)
                            {
                                AutoZoomToFit();
                            }
                            return added;
                }
            }

            return true;
        }
    }
}
