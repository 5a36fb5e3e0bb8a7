/*
 * Wraps a Soundweb London node device in a view model that can create, launch, rename and tear
 * down the node's default control panel. The constructor builds the panel when the node already
 * has a form id but no panel. It also hooks the node's disposing event, adds a context-menu entry
 * and subscribes to name and address change events. The panel is stored on the node itself in
 * DevicePanel, so this view model, the control panel factory and the grim reaper callback all read
 * and clear that one shared value. Dispose undoes the subscriptions, hands the panel to the grim
 * reaper and releases it from the factory before the base class cleans up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using ControlPanels;
using Foundation;
using Foundation.Interfaces.Factories;
using Foundation.Interfaces;
using Utilities;
using Utilities.ViewModels;
using NetworkSynchronization;
using System.ComponentModel;

namespace Venue.ViewModels
{
    public class RALRAREXDeviceWithLaunchablePanelViewModel : DeviceViewModel
    {
        #region Data
        /// <summary>
        /// Null when the model is not an ISoundwebLondonNode; the panel methods below dereference
        /// it without a check.
        /// </summary>
        protected readonly ISoundwebLondonNode _ralrarexNode;
        /// <summary>
        /// Used both to reap the panel in Dispose and to register DisposeOfPanel as the callback
        /// that clears DevicePanel when the panel is reaped elsewhere.
        /// </summary>
        protected readonly IGrimReaper _grimReaper;
        #endregion Data

        #region Constructors

        public RALRAREXDeviceWithLaunchablePanelViewModel(IVenueDevice model, ISurface parent, 
                                                     IVenueViewModelFactory viewModelFactory, 
                                                     ISurfaceFactory surfaceFactory, 
                                                     IEventAggregator events, 
                                                     IControlPanelFactory controlPanelFactory, 
                                                     IRouteAudioDeviceHelper routeAudioDeviceHelper, 
                                                     ProductInfoCollection prodInfo, 
                                                     INodeAggregator nodeAggregator, 
                                                     IFormFactory formFactory, 
                                                     IStateMachine stateMachine, 
                                                     INodeEvents ncmEvents, 
                                                     IFTPClientFactory ftpClientFactory, 
                                                     IGrimReaper grimReaper,
                                                     INetworkSynchronizationVmFactory synchronizationVmFactory, IDeviceStateMediator deviceStateMediator)
            : base(model, parent, viewModelFactory, surfaceFactory, events, controlPanelFactory, 
            routeAudioDeviceHelper, prodInfo, nodeAggregator, formFactory, stateMachine, ncmEvents, ftpClientFactory, synchronizationVmFactory, deviceStateMediator)
        {
            _ralrarexNode = model as ISoundwebLondonNode;
            _grimReaper = grimReaper;
            // Models that are not ISoundwebLondonNode get neither a panel nor the disposing hook.
            // Dispose still dereferences _ralrarexNode, so this class expects that node type.
            if (_ralrarexNode != null)
            {
                IntializeDefaultDevicePanel();
                _ralrarexNode.IsDisposing += ModelIsDisposing;                
            }

            SetupContextMenu();
            // Event subscriptions are made for every node type; Dispose removes them again with
            // RegisterNodeEvents(false).
            RegisterNodeEvents(true);
            
        }
        #endregion

        #region Context Menu

        protected override void SetupContextMenu()
        {
            base.SetupContextMenu();
             
            _contextMenuItems.Add(new SeparatorViewModel());
            // The command re-queries CanShowDefaultControlPanel, so the item is enabled only when
            // this device alone is selected and the workflow state allows it.
            var menuItem = new MenuItemViewModel("Show Default Control Panel")
            {
                Command = new RelayCommand(o => ShowDefaultControlPanel(), o => CanShowDefaultControlPanel)
            };
            _contextMenuItems.Add(menuItem);
        }

        #endregion

        #region Control Panels
        protected void IntializeDefaultDevicePanel()
        {
            // A panel is pre-built only for nodes that already carry a form id; nodes without one
            // get their panel lazily in ShowDefaultControlPanel.
            if (_ralrarexNode.LondonNodeFormId != null)
            {
                if (_ralrarexNode.DevicePanel == null)
                {
                    InitializeDefaultPanel();
                }
            }
        }

        public override void Dispose()
        {
            // Unhooking first keeps ModelIsDisposing from calling Dispose again while teardown
            // runs.
            _ralrarexNode.IsDisposing -= ModelIsDisposing;
            RegisterNodeEvents(false);

            if (_ralrarexNode.DevicePanel != null)
            {
                // Activity is read before the panel is reaped and released, because those two
                // steps act on the same panel and form id.
                var isPaneActive = PaneFinder.IsPaneActive(_ralrarexNode.LondonNodeFormId);

                _grimReaper.Reap(_ralrarexNode.DevicePanel);
            
                _controlPanelFactory.ReleaseControlPanel(_ralrarexNode.LondonNodeFormId, false);

                if(!isPaneActive) //Who ever is monitoring this form should shut it down. Chances are the undo or undeleting of a location, group or venue will regenerate the panel and we don't want to keep having to recreate it.
                    _ralrarexNode.DevicePanel = null;
            }   

            base.Dispose();
        }
        #endregion 
         
        #region Properties

        [Browsable(false)]
        public bool CanShowDefaultControlPanel
        {
            get 
            {
                // Example: with device access on and only this device selected, the panel can open
                // in any mode other than Offline, or in Offline if Online.Void or Online.Wait is
                // also active.
                return IsDeviceAccessEnabled && IsOnlyThisDeviceSelected
                    && (!_stateMachine.IsInMode(MainWorkflow.Offline)
                        || _stateMachine.IsInMode(Foundation.Online.Void)
                        || _stateMachine.IsInMode(Foundation.Online.Wait));
            }
        }
        #endregion

        protected override bool CanOpenPanels
        {
            // Adds the Stop mode check on top of the base rules, so LaunchPanel does nothing while
            // stopped.
            get { return base.CanOpenPanels && !this._stateMachine.IsInMode(FunctionalityModes.Stop); }
        }

        public override void LaunchPanel()
        {
            if (this.CanOpenPanels)
            {
                this.ShowDefaultControlPanel();
            }
        }

        public void ShowDefaultControlPanel()
        {
            try
            {
                // The first launch builds the panel through the factory; if the factory returns
                // null, the else branch reports that no panel exists.
                if (_ralrarexNode.DevicePanel == null)
                {
                    InitializeDefaultPanel();
                }

                if (_ralrarexNode.DevicePanel != null)
                {
                    ((ILaunch)_ralrarexNode.DevicePanel).Launch(true);
                }
                else
                {
                    //For editing in an offline state.  Control panels do not currently work in an offline state.
                    if (UserObjectInterop.GetUserObjectCount() < UserObjectInterop.SafeWindowsUserObjectLimit)
                    {
                        var dialog = new Dialog<Answer>(DialogType.Information, "Information", "No control panel exists for this object.", new[] { Answer.OK });
                    }
                }
            }
            catch (System.ComponentModel.Win32Exception)
            {
                //user hit cancel to read
            }
        }

        protected void InitializeDefaultPanel()
        {
            FormId formId;
            // The node's current form id is passed in, and the factory returns the id it used
            // through formId. That id is stored only when a panel came back, so a failed creation
            // keeps the old id.
            _ralrarexNode.DevicePanel = _controlPanelFactory.CreateDeviceDefaultControlPanel(out formId, (IWirableNode)_ralrarexNode, _ralrarexNode.LondonNodeFormId);
            if (_ralrarexNode.DevicePanel != null)
            {
                _ralrarexNode.LondonNodeFormId = formId;
                // The title is "address - name"; for example, a node at address 12 named Stage
                // gives "12 - Stage". Both change handlers rebuild the same string.
                _ralrarexNode.DevicePanel.CustomPanelNameWithUpdate = String.Format("{0} - {1}", _ralrarexNode.Address, _ralrarexNode.Name);
                // Registration happens only after a panel exists, so the grim reaper can later
                // call DisposeOfPanel for it.
                SubscribeForFuneralInvitation();
            }
        }

        protected virtual void RegisterNodeEvents(bool register)
        {
            if (register)
            {
                // These handlers do not check which element or node raised the event, so any
                // rename or address change rebuilds this panel's title from the node's current
                // values.
                _ncmEvents.ElementNameChanged += OnNodeNameChanged;
                _ncmEvents.LegacyNodeAddressChanged += OnNodeAddressChanged;           
            }
            else
            {
                _ncmEvents.ElementNameChanged -= OnNodeNameChanged;
                _ncmEvents.LegacyNodeAddressChanged -= OnNodeAddressChanged;
            }

        }
      
        private void OnNodeAddressChanged(ushort nodeAddressOld, ushort nodeAddressNewitem)
        {
            if (_ralrarexNode.DevicePanel != null)
            {
                _ralrarexNode.DevicePanel.CustomPanelNameWithUpdate = String.Format("{0} - {1}", _ralrarexNode.Address, _ralrarexNode.Name);
            }
        }

        private void OnNodeNameChanged(IVenueItem item, string oldName, string newName)
        {
            if (_ralrarexNode.DevicePanel != null)
            {
                _ralrarexNode.DevicePanel.CustomPanelNameWithUpdate = String.Format("{0} - {1}", _ralrarexNode.Address, _ralrarexNode.Name);
            }
        }

        private void ModelIsDisposing(ISoundwebLondonNode disposingNode)
        {
            // Disposing the node tears down this view model too, which releases its panel.
            Dispose();
        }

        private void SubscribeForFuneralInvitation()
        {
            if (_ralrarexNode.DevicePanel != null)
            {
                _grimReaper.SubscribeForFuneralInvitation(_ralrarexNode.DevicePanel, DisposeOfPanel);
            }
        }

        private void DisposeOfPanel(object panel)
        {
            // The Equals check prevents clearing a newer panel when the callback arrives for one
            // that has already been replaced.
            if (_ralrarexNode.DevicePanel != null && _ralrarexNode.DevicePanel.Equals(panel))
            {
                _ralrarexNode.DevicePanel = null;
            }
        }

        protected bool IsOnlyThisDeviceSelected
        {
            get
            {
                // Only device view models among the parent's selected leaf items count; other
                // selected item types are ignored.
                IEnumerable<IDeviceViewModel> viewModels = _parent.GetSelectedLeafItems().OfType<IDeviceViewModel>();
                if (viewModels.Count() != 1)
                {//IsOnlyThisDeviceSelected does not know how to determine if we are part of a compoile selection
                    return false;
                }
                // With exactly one device selected, this is true only when that device is this
                // instance; a single device of another view-model type yields null and so false.
                IDeviceViewModel vm = viewModels.SingleOrDefault(device => device is RALRAREXDeviceWithLaunchablePanelViewModel);
                return vm != null && vm.Equals((IVenueObject)this);
            }
        }

    }
}
