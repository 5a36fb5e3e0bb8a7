/*
 * Registers the control-panel services in the Ninject kernel, most as one shared instance per
 * kernel. A few objects are built inside Load itself rather than on first request. One is the
 * toolbox, which is filled with control attributes before any binding can hand it out. Other
 * bindings resolve through static instances or through other bindings.
 */
using System;
using System.Linq;
using ControlPanels;
using ControlPanels.Factories;
using Foundation;
using Foundation.Attributes;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Components;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Ninject;
using Ninject.Modules;
using Ninject.Syntax;
using Utilities;
using Moq;


namespace PMShell
{
    public class PMControlPanelModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IDeviceFileHandler>().To<DeviceFileHandler>().InSingletonScope();
            // One ControlPanelFactory instance answers both IControlPanelFactory and IDisplayPanel
            // requests.
            Bind<IControlPanelFactory, IDisplayPanel>().To<ControlPanelFactory>().InSingletonScope();
            // No scope is given, so each request gets a new ControlAttributeFactory; the loader
            // below is passed its own as well.
            Bind<IControlAttributeFactory>().To<ControlAttributeFactory>();

            ControlsToolbox controlsToolbox = new ControlsToolbox();
            // The lambda returns the captured toolbox, which the next statement fills during Load,
            // so consumers get it already loaded.
            Bind<IControlAttributeRepository>().ToMethod(x => controlsToolbox).InSingletonScope();
            // The widgets are the ones the designer drops (DropableControls names each one's type).
            ControlAttributeLoader.Load(new ControlAttributeFactory(), controlsToolbox, Enum.GetValues(typeof(DropableControls)).Cast<Enum>()
                .Select(General.GetEnumAttribute<ControlTypeAttribute>).Where(a => a != null).Select(a => a.ControlType));
            // The map wraps that same toolbox instance and is built once, on first request.
            Bind<IEnumToToolboxItemMap>().ToMethod(x => new EnumToToolboxItemMap(controlsToolbox)).InSingletonScope();
            Bind<ICcpNamingHelper>().To<CcpNamingHelper>();

            Bind<MasterControlPanelManager>().ToSelf().InSingletonScope();
            // Unscoped, but it resolves the singleton MasterControlPanelManager, so
            // ISupportPanelsModel and the manager are one object.
            Bind<ISupportPanelsModel>().ToMethod(ctx => ctx.Kernel.Get<MasterControlPanelManager>());
            Bind<IMasterControlPanelTypeFactory>().To<MasterControlPanelFactory>();

            // The factory is handed the kernel that resolved it.
            Bind<IPanelDesignerFactory>().ToMethod(x => new PanelDesignerFactory(x.Kernel)).InSingletonScope();


            // Serves the static MasterPanelPresenter.Instance instead of letting Ninject construct
            // one.
            Bind<IMasterPanelPresenter>().ToMethod(x => MasterPanelPresenter.Instance).InSingletonScope();

            var mockCreateLinkToPanel = new Mock<ICreateLinkToPanel>();
            Bind<ICreateLinkToPanel>().ToMethod(x => mockCreateLinkToPanel.Object).InSingletonScope();

            // Made at module load, so that the panel presets (Presets.PanelPreset) are there from the start.
            var panelPresetManager = new PanelPresetManager();
            Bind<IUpdatePanelPresets>().ToMethod(x => panelPresetManager).InSingletonScope();

            Bind<IDevicePreset>().To<DevicePresetManager>().InSingletonScope();
        }
    }
}
