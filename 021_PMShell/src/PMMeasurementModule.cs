/*
 * Registers the measurement feature's interfaces with the Ninject kernel. Eight bindings are
 * singletons, so every request for those gets one shared instance. The other six are transient, so
 * those view models, groups and params are built afresh on each request.
 */
using Caliburn.Micro;
using TELTANEX.VALRIBEX.Controls;
using Measurement;
using Measurement.Messages;
using Ninject.Modules;
using Explorer.ViewModels;
using Foundation.Interfaces;

namespace PMShell
{
    public class PMMeasurementModule : NinjectModule
    {
        public override void Load()
        {
            // Singleton scope means every consumer resolved from this kernel sees the same
            // instance and its state.
            Bind<IMeasurementCurveManager>().To<MeasurementCurveManager>().InSingletonScope();
            Bind<IMeasurementSettingModel>().To<MeasurementSettingsModel>().InSingletonScope();
            Bind<ISAPIConnectionManager>().To<SAPIConnectionManager>().InSingletonScope();
            Bind<IMeasurementControlPanelViewModel>().To<MeasurementControlPanelViewModel>().InSingletonScope();
            Bind<IMesaurementRibbonViewModel>().To<MesaurementRibbonViewModel>().InSingletonScope();
            Bind<IMeasurementMessageManager>().To<MeasurementMessageManager>().InSingletonScope();
            Bind<IMeasurementDisplayViewModel>().To<MeasurementDisplayViewModel>().InSingletonScope();
            // Transient scope yields a new, independent instance on each request, so two consumers
            // never share one.
            Bind<IMeasurementSettingsViewModel>().To<MeasurementSettingsViewModel>().InTransientScope();
            Bind<IMeasurementNetworkSettingsViewModel>().To<MeasurementNetworkSettingsViewModel>().InTransientScope();
            Bind<IMeasurementGroup>().To<MeasurementGroup>().InTransientScope();
            Bind<IMeasurementParam>().To<MeasurementParam>().InTransientScope();
            Bind<IMeasurementFindDelayViewModel>().To<MeasurementFindDelayViewModel>().InTransientScope();
            Bind<IChannelTraceInfoViewModel>().To<ChannelTraceInfoViewModel>().InTransientScope();
            // Unlike the channel trace-info view model above, the capture-trace view model is a
            // singleton.
            Bind<IMeasurementCaptureTraceViewModel>().To<MeasurementCaptureTraceViewModel>().InSingletonScope();
        }
    }
}
