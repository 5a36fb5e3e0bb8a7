/*
 * Registers this component's view models and helpers with the Ninject kernel when it loads the
 * module, mapping each interface to one concrete class so that anything asking the kernel for the
 * interface receives that class.
 */
using Components;
using Foundation;
using Foundation.Interfaces;
using Foundation.Interfaces.PMComponents;
using PMComponents.Interfaces;
using Ninject.Modules;
using Controls;
using Foundation.Events;
using Caliburn.Micro;
using PMComponents.ViewModels;

namespace PMComponents
{
    public class PMComponentsModule : NinjectModule
    {
        public override void Load()
        {
            // Singleton scope makes the kernel hand out one shared instance per binding, so state
            // held by these view models, such as loaded templates or event subscriptions, lasts as
            // long as the kernel.
            Bind<IAddArrayTemplatesViewModel>().To<AddArrayTemplatesViewModel>().InSingletonScope();
            Bind<IProducts>().To<AddProductsBaseViewModel>().InSingletonScope();
            Bind<IPMProducts>().To<AddSpeakersViewModel>().InSingletonScope();
            Bind<IAddAmplifiers>().To<AddAmplifiersViewModel>().InSingletonScope();
            Bind<IVenueViewPresenter>().To<VenueViewPresenter>().InSingletonScope();
            Bind<ISignalGeneratorViewModel>().To<SignalGeneratorViewModel>().InSingletonScope();
            Bind<IAssociateAmpsUtility>().To<AssociateAmpsUtility>().InSingletonScope();
            Bind<ISetSpeakerTuningsViewModel>().To<SetSpeakerTuningsViewModel>().InSingletonScope();
            Bind<IGroupingToolboxViewModel>().To<GroupingToolboxViewModel>().InSingletonScope();
            Bind<IPMVenueItemMediator>().To<PMVenueItemMediator>().InSingletonScope();
            Bind<ITestSystemResult>().To<TestSystemResultWindowViewModel>().InSingletonScope();
            Bind<IEQTuningPanelViewModel>().To<EQTuningPanelViewModel>().InSingletonScope();
            Bind<IGroupArrayTaperingViewModel>().To<GroupArrayTaperingViewModel>().InSingletonScope();
            // Transient scope gives each request for the device preset dialog a new view model, so
            // no dialog state carries over between requests.
            Bind<IDevicePresetDialogViewModel>().To<DevicePresetDialogViewModel>().InTransientScope();
        }
    }
}
