using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Caliburn.Micro;
using Foundation;
using Foundation.Attributes;
using Foundation.Interfaces;
using Foundation.Interfaces.Application;
using Foundation.Interfaces.Factories;
using Foundation.Interfaces.Venue;
using Utilities;
using Utilities.ViewModels;

namespace Venue.ViewModels
{
    /// <summary>
    /// View model for Soundweb devices whose node is an IX4Node, adding BLU link sync and its
    /// effect on sample-rate editing.
    /// </summary>
    public class BluLinkDeviceViewModel : SoundwebDeviceViewModel, IBluLinkSoundwebDeviceViewModel
    {
        #region Private Methods

        /// <summary>
        /// Set once in the constructor and never null afterwards, so members may use it without
        /// checks.
        /// </summary>
        private readonly IX4Node _blulinkNode;

        /// <summary>
        /// Initializes a new instance of the <see cref="BluLinkDeviceViewModel"/> class.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="viewModelFactory">The view model factory.</param>
        /// <param name="surfaceFactory">The surface factory.</param>
        /// <param name="events">The events.</param>
        /// <param name="controlPanelFactory">The control panel factory.</param>
        /// <param name="routeAudioDeviceHelper">The route audio device helper.</param>
        /// <param name="prodInfo">The product info.</param>
        /// <param name="nodeAggregator">The node aggregator.</param>
        /// <param name="formFactory">The form factory.</param>
        /// <param name="stateMachine">The state machine.</param>
        /// <param name="ncmEvents">The NCM events.</param>
        /// <param name="cardFactory">The card factory.</param>
        /// <param name="ftpClientFactory">The FTP client factory.</param>
        /// <param name="wpfDeviceScreenManager">The Device Screen manager.</param>
        /// <param name="synchronizationVmFactory">The Network Synchronization View Model factroy.</param>
        /// <param name="grimReaper">The Grim Reaper.</param>
        /// <param name="venue">The venue.</param>
        /// <param name="deviceStateMediator">The device state mediator.</param>
        /// <exception cref="System.ArgumentException">BluLinkDeviceViewModel constructor</exception>
        public BluLinkDeviceViewModel(IVenueDevice model, ISurface parent, 
            IVenueViewModelFactory viewModelFactory, ISurfaceFactory surfaceFactory,
            IEventAggregator events, IControlPanelFactory controlPanelFactory, 
            IRouteAudioDeviceHelper routeAudioDeviceHelper, ProductInfoCollection prodInfo,
            INodeAggregator nodeAggregator, IFormFactory formFactory, IStateMachine stateMachine, 
            INodeEvents ncmEvents, IIOCardDialogFactory cardFactory, 
            IFTPClientFactory ftpClientFactory, IWpfDeviceScreenManager wpfDeviceScreenManager, 
            INetworkSynchronizationVmFactory synchronizationVmFactory,
            IGrimReaper grimReaper, IVenueModel venue, IDeviceStateMediator deviceStateMediator)
            : base(model, parent, viewModelFactory, surfaceFactory, events, controlPanelFactory,  
            routeAudioDeviceHelper, prodInfo, nodeAggregator, formFactory, stateMachine, ncmEvents, cardFactory, ftpClientFactory, 
            wpfDeviceScreenManager, synchronizationVmFactory, grimReaper, venue, deviceStateMediator)
        {
            // Subclasses inherit this check, so every derived view model also needs an IX4Node
            // behind it.
            _blulinkNode = Node as IX4Node;
            if (_blulinkNode == null)
            {
                // Fails construction early instead of leaving a view model whose sync property
                // would throw later.
                throw new ArgumentException(@"BluLinkDeviceViewModel constructor");
            }
        }

        /// <summary>
        /// Returns true if the pulldown should be enabled in the property grid.
        /// </summary>
        [Browsable(false)]
        public override bool SampleRatePullDownEnabled
        {
            // Sample rate can be edited only if BLU link sync is not default (or not supported) and the Session permits it
            get
            {
                // When sync is not supported, the Default value does not lock the sample rate. For
                // example, a node without the sync property and with Default sync still gets an
                // editable pulldown.
                bool enableCondition = (BLULinkSync != BLULinkSync.Default || !BLULinkSyncEnabled);
                return enableCondition && Session.IsAllowedGuiFunction(GuiFunctionIndexes.EditDeviceSampleRateEnable);
            }
        }

        /// <summary>
        /// Keeps the sample-rate pulldown consistent after the BLU link sync value changes.
        /// </summary>
        private void UpdateSampleRatePulldown()
        {
            // Reads the node rather than the property so that overrides of BLULinkSync in
            // subclasses do not alter this decision.
            if (_blulinkNode.BLULinkSync == BLULinkSync.Default)
            {
                // If the sync is now default, re-set the sample rate
                var propChanged = General.GetPropertyDescriptor(this, "SampleRatePulldown");
                // Going through the caretaker makes the reset to None part of the undo history, so
                // undoing it restores the earlier rate.
                Caretaker.Instance.AddExecute(new UndoPropertyChange(this, propChanged, SampleRatePulldown, SampleRatePulldown.None, "SampleRatePulldown"));
            }

            // Always refreshed, so the list also updates when sync moves away from Default and the
            // pulldown becomes enabled again.
            TeltaNexApplication.PropertyGrid.RefreshProperty(this, "SampleRatePullDownList");
        }

        #endregion Private Methods

        #region Public Properties

        /// <summary>
        /// Gets or sets the sync source for the BluLink digital audio bus.
        /// </summary>
        [Description(@"The sync source for the BLU link digital audio bus")]
        [SituationalVisibility("BLULinkSyncEnabled")]
        [SituationalReadonly("IsDeviceAccessEnabled")]
        [Category("\t\tClock")]
        [DisplayName(@"BLU link sync")]
        public virtual BLULinkSync BLULinkSync
        {
            // No value is cached here; reads always reflect the node.
            get { return _blulinkNode.BLULinkSync; }
            set
            {
                // The node is written before the pulldown update, because that update reads the
                // new value back from the node.
                _blulinkNode.BLULinkSync = value;
                UpdateSampleRatePulldown();
            }
        }

        /// <summary>
        /// Controls both the visibility of BLU link sync and part of the sample-rate enable rule.
        /// </summary>
        [Browsable(false)]
        public bool BLULinkSyncEnabled
        {
            // Support is decided by the node type implementing ISupportBLULinkSyncProperty, not by
            // any stored setting.
            get { return _ralrarexNode is ISupportBLULinkSyncProperty; }
        }

        #endregion Public Properties

        #region IDeviceViewModel
        /// <summary>
        /// Explicit implementation that forwards to the base display options, so both access paths
        /// share one value.
        /// </summary>
        IVenueDisplayOptions IDeviceViewModel.DisplayOptionsProxy
        {
            get { return base.DisplayOptionsProxy; }
            set { base.DisplayOptionsProxy = value; }
        }

        #endregion

    }
}
