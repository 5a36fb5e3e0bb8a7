using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Caliburn.Micro;
using Foundation;
using Foundation.Attributes;
using Foundation.Interfaces;
using Foundation.Interfaces.Application;
using Foundation.Interfaces.Factories;

namespace Venue.ViewModels
{
    /// <seealso cref="Venue.ViewModels.DanteSoundwebDeviceViewModel" />
    public class BLUDANDeviceViewModel : DanteSoundwebDeviceViewModel, IBLUDANDeviceViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BLUDANDeviceViewModel" /> class.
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
        /// <param name="wpfDeviceScreenManager">The wpf device screen manager.</param>
        /// <param name="synchronizationVmFactory">The synchronization view model factory.</param>
        /// <param name="grimReaper">The grim reaper.</param>
        /// <param name="venue">The venue.</param>
        /// <param name="deviceStateMediator">The device state mediator.</param>
        /// <exception cref="System.ArgumentException">BluLinkDeviceViewModel constructor</exception>
        public BLUDANDeviceViewModel(IVenueDevice model, ISurface parent,
            IVenueViewModelFactory viewModelFactory, ISurfaceFactory surfaceFactory,
            IEventAggregator events, IControlPanelFactory controlPanelFactory,
            IRouteAudioDeviceHelper routeAudioDeviceHelper, ProductInfoCollection prodInfo,
            INodeAggregator nodeAggregator, IFormFactory formFactory, IStateMachine stateMachine,
            INodeEvents ncmEvents, IIOCardDialogFactory cardFactory,
            IFTPClientFactory ftpClientFactory, IWpfDeviceScreenManager wpfDeviceScreenManager, INetworkSynchronizationVmFactory synchronizationVmFactory,
            IGrimReaper grimReaper, IVenueModel venue, IDeviceStateMediator deviceStateMediator)
            : base(model, parent, viewModelFactory, surfaceFactory, events, controlPanelFactory,
             routeAudioDeviceHelper, prodInfo, nodeAggregator, formFactory, stateMachine, ncmEvents, cardFactory, ftpClientFactory, 
            wpfDeviceScreenManager, synchronizationVmFactory, grimReaper, venue, deviceStateMediator)
        {
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets the sync source for the BluLink digital audio bus.
        /// </summary>
        [Browsable(false)]
        public override BLULinkSync BLULinkSync
        {
            // This override exists only to hide the raw enum from the grid. BLUDANBLULinkSync is
            // the property shown instead.
            get
            {
                return base.BLULinkSync;
            }

            set
            {
                // Still goes through the base setter, so the sample-rate pulldown reset and
                // refresh keep working.
                base.BLULinkSync = value;
            }
        }

        /// <summary>
        /// Gets or sets the BLU/DAN sync source for the BluLink digital audio bus.
        /// </summary>
        [Description(@"The sync source for the BLU link digital audio bus")]
        [SituationalVisibility("BLULinkSyncEnabled")]
        [SituationalReadonly("IsDeviceAccessEnabled")]
        [Category("\t\tClock")]
        [DisplayName(@"BLU link sync")]
        public BLUDANBLULinkSync BLUDANBLULinkSync
        {
            // Narrows the full sync enum down to the two choices this device offers.
            get
            {
                switch (BLULinkSync)
                {
                    // Default maps straight across.
                    case BLULinkSync.Default:
                        return BLUDANBLULinkSync.Default;
                    // Only bus 01 is exposed as BLULink.
                    case BLULinkSync.BluLinkBus01:
                        return BLUDANBLULinkSync.BLULink;
                    // Any other bus value shows as Default even though the node keeps that value.
                    // For example, a node set to a different bus displays Default.
                    default:
                        return BLUDANBLULinkSync.Default;
                }
            }
            // Maps the grid choice back onto the node's sync enum.
            set
            {
                var blusync= value;
                // Values outside the two known cases leave the sync unchanged, but still raise the
                // notification.
                switch (blusync)
                {
                    case BLUDANBLULinkSync.Default:
                        BLULinkSync= BLULinkSync.Default;
                        break;
                    case BLUDANBLULinkSync.BLULink:
                        BLULinkSync = BLULinkSync.BluLinkBus01;
                        break;  
                }
                // The base setter does not notify for this wrapper property, so the grid would
                // otherwise show a stale value.
                NotifyOfPropertyChange(() => BLUDANBLULinkSync);
            }
        }

        #endregion Public Properties
        #region IDeviceViewModel
        /// <summary>
        /// Forwards to the base display options.
        /// </summary>
        IVenueDisplayOptions IDeviceViewModel.DisplayOptionsProxy
        {
            get { return base.DisplayOptionsProxy; }
            set { base.DisplayOptionsProxy = value; }
        }

        #endregion
    }
}
