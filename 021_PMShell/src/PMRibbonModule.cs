/*
 * Registers the ribbon services with Ninject, each bound in singleton scope. The whole shell
 * therefore shares one composer, context manager, gallery and ribbon view model per interface.
 */
namespace PMShell
{
    using ComposableRibbon;
    using ControlPanels;
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Utilities.Ribbons;
    using Ninject;
    using Ninject.Modules;
    using ViewModels;

    public class PMRibbonModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IRibbonComposer>()
                .To<RibbonComposer>()
                .InSingletonScope();

            Bind<IRibbonContextManager>().
                To<RibbonContextManager>()
                .InSingletonScope();

            Bind<ICustomPanelGallery>()
                .To<CustomPanelGalleryViewModel>()
                .InSingletonScope();

            // One tools ribbon serves the shell's align commands too.
            Bind<IPMToolsRibbonViewModel, IAlign>().
                To<PMToolsRibbonViewModel>()
                .InSingletonScope();

            Bind<IPMDebugRibbonViewModel>().
                To<PMDebugRibbonViewModel>()
                .InSingletonScope();

            Bind<IPMRunShowRibbonViewModel>().
                To<PMRunShowRibbonViewModel>()
                .InSingletonScope();

            Bind<IGroupVisibilityBinder>().
                To<GroupVisibilityBinder>()
                .InSingletonScope();

            // One SubItemManager is created when the module loads and returned by both ToMethod
            // bindings, so action routing and sub-item notification go through the same object.
            var sin = new SubItemManager();
            Bind<IActionRouterFactory>().ToMethod(x => sin).InSingletonScope();
            Bind<IRibbonSubItemNotifier>().ToMethod(x => sin).InSingletonScope();
        }
    }
}
