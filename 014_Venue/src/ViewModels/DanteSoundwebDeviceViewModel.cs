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
    /// <summary>
    /// BLU link device that also has Dante renaming options, stored on the Soundweb model.
    /// </summary>
    public class DanteSoundwebDeviceViewModel:BluLinkDeviceViewModel, IDanteSoundwebDeviceViewModel
    {
        /// <summary>
        /// Gets or sets the rename Dante card.
        /// </summary>
        /// <value>The rename Dante card.</value>
        [SituationalReadonly("IsDeviceAccessEnabled")]
        [Category("\t\tDante")]
        [Description(@"If 'Yes' then the BLU device will rename the Dante card upon reloading the design to the device")]
        [DisplayName(@"Rename Dante Card")]
        public YesOrNo RenameDanteCard
        {
            // The cast throws InvalidCastException if SoundwebModel does not implement
            // ISoundwebLondonNodeWithDante. Callers therefore need a Dante-capable model.
            get { return ((ISoundwebLondonNodeWithDante)SoundwebModel).RenameDanteCard; }
            // The value is written straight to the model with no change notification raised here.
            set { ((ISoundwebLondonNodeWithDante)SoundwebModel).RenameDanteCard = value; }
        }

        /// <summary>
        /// Gets or sets the rename Dante channels.
        /// </summary>
        /// <value>The rename Dante channels.</value>
        [SituationalReadonly("IsDeviceAccessEnabled")]
        [Category("\t\tDante")]
        [Description(@"If 'Yes' then the BLU device will rename the Dante channels upon reloading the design to the device")]
        [DisplayName(@"Rename Dante Channels")]
        public YesOrNo RenameDanteChannels
        {
            // Same cast rule as RenameDanteCard, so a model without Dante support makes this
            // getter throw.
            get { return ((ISoundwebLondonNodeWithDante)SoundwebModel).RenameDanteChannels; }
            // The setter writes to the model directly and raises no notification of its own.
            set { ((ISoundwebLondonNodeWithDante)SoundwebModel).RenameDanteChannels = value; }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="DanteSoundwebDeviceViewModel" /> class.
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
        /// <param name="synchronizationVmFactory">The factory to create new network synchronization view models.</param>
        /// <param name="grimReaper">The grim reaper.</param>
        /// <param name="venue">The venue.</param>
        /// <param name="deviceStateMediator">The device state mediator.</param>
        /// <exception cref="System.ArgumentException">BluLinkDeviceViewModel constructor</exception>
        public DanteSoundwebDeviceViewModel(IVenueDevice model, ISurface parent,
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
        }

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
