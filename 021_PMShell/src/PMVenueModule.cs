using Foundation.Interfaces;
using Ninject.Modules;
using Ninject;
using Moq;
using Venue.ViewModels;

namespace PMShell
{
	/// <summary>
	/// Ninject module that wires the venue model, device view models and venue dialogs; singleton
	/// bindings share one instance across the whole kernel.
	/// </summary>
	public class PMVenueModule : NinjectModule
	{
		public override void Load()
		{
			//hooking up interface returned by VenueModel to IPMVenueViewModelFactory
			Bind<PMComponents.Interfaces.IPMVenueViewModelFactory, IVenueViewModelFactory>().To<PMVenueViewModelFactory>().InSingletonScope();

			//hooking up interface returned by Venue to PMVenueViewModel
			Bind<IVenueModel>().To<Venue.Models.VenueModel>().InSingletonScope();
			Bind<IMuteMediator>().To<PMComponents.MuteMediator>().InSingletonScope();
			// Device view models are transient, so each request gets a fresh instance.
			Bind<IDeviceViewModel>().To<DeviceViewModel>().InTransientScope();
			Bind<ICrownDRADETIADeviceViewModel>().To<CrownDRADETIADeviceViewModel>().InTransientScope();
			Bind<IPassiveDeviceViewModel>().To<PassiveDeviceViewModel>().InTransientScope();
			Bind<IPMProcessorDeviceViewModel>().To<PMProcessorDeviceViewModel>().InTransientScope();
			// One VenueElementCollection instance serves both interfaces, so writes through
			// IVenueElementCollection are visible through IVenueElementLookup.
			Bind<IVenueElementCollection, IVenueElementLookup>().To<Venue.Models.VenueElementCollection>().InSingletonScope();

			Bind<IDeviceMode>().To<DeviceModeViewModel>().InSingletonScope();

			//Bind PMVenueViewModel
			Bind<IPMVenueViewModel, ISurface, IFindDevice, Foundation.Interfaces.Venue.IVenueViewModelUndo>()
				.To<PMVenueViewModel>()
				.InSingletonScope();

			// Transient, so each device view model gets its own helper.
			Bind<IRouteAudioDeviceHelper>().To<Venue.RouteAudioDeviceHelper>().InTransientScope();

			// Transient, so each consumer gets its own mediator rather than a shared one.
			Bind<IDeviceStateMediator>().To<Venue.PMDeviceStateMediator>().InTransientScope();

			//hooking up interface returned by Venue to PMSpeakerTuningViewModelWrapper
			Bind<ISpeakerTuningMediator>().To<PMComponents.SpeakerTuningMediator>().InSingletonScope();

			//hooking up interface to broadcast addressing view model
			Bind<PMComponents.Interfaces.IAddressRacksViewModel>().To<PMComponents.ViewModels.AddressRacksViewModel>().InTransientScope();
			//hooking up interface to broadcast addressing custom view informational
			Bind<PMComponents.Interfaces.IPMRackAddressInformation>().To<PMComponents.ViewModels.PMRackAddressInformation>().InTransientScope();

			// use a factory for array config view models
			Bind<PMComponents.Interfaces.IArrayConfigViewModelFactory>().To<ArrayConfigViewModelFactory>().InSingletonScope();

			//linking the DPDA viewmodel to our interface
			Bind<PMComponents.Interfaces.IDPDAEductionDialog>().To<PMComponents.ViewModels.DPDAEducationViewModel>().InSingletonScope();

			// Singleton dialog view models keep their state between openings.
			Bind<IGoOnlineAlertViewModel>().To<GoOnlineAlertViewModel>().InSingletonScope();
			Bind<IAddContainerViewModel>().To<AddContainerViewModel>().InSingletonScope();

			Bind<IOnScreenKeypadFactory>().To<OnScreenKeypadFactory>().InSingletonScope();

			Bind<IGeneralVenueOptions>().To<Venue.Models.GeneralVenueOptions>().InSingletonScope();
			Bind<Venue.IAudioVenueOptions>().To<Venue.Models.AudioVenueOptions>().InSingletonScope();
		}
	}
}
