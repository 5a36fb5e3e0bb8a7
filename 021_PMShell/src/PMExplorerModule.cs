/*
 * Registers the explorer view models, item factories, store, lookup, mediators and toolbox view
 * models as singletons, so every consumer in one kernel gets the same instance of each.
 */
using Explorer;
using Explorer.Tools;
using Explorer.ViewModels;
using Foundation.Interfaces;
using Ninject;
using Ninject.Modules;
using Utilities.Collections;

namespace PMShell
{
    public class PMExplorerModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IExplorer>().To<ExplorerViewModel>().InSingletonScope();
            Bind<IExplorerItemFactory>().To<ExplorerItemFactory>().InSingletonScope();
            Bind<IDiscoveredExplorerItemFactory>().To<DiscoveredExplorerItemFactory>().InSingletonScope();
            // One ExplorerStore serves as the tree item store and as both the venue and the
            // discovered device count notifier, so users of any of the three interfaces hold the
            // same object.
            Bind<ITreeItemStore, INotifyOfVenueDeviceCount, INotifyOfDiscoveredDeviceCount>().To<ExplorerStore>().InSingletonScope();
            Bind<IExplorerItemLookup>().To<ExplorerItemLookup>().InSingletonScope();
            // The mediators are bound to their own types, so classes asking for the concrete type
            // each get one shared mediator.
            Bind<VenueExplorerMediator>().ToSelf().InSingletonScope();
            Bind<DiscoveredVenueExplorerMediator>().ToSelf().InSingletonScope();
            Bind<IHiQnetLinkExplorerItemManager>().To<global::Storage.Explorer.HiQnetLinkExplorerItemManager>().InSingletonScope();
            Bind<global::Storage.Explorer.PresetExplorerItemManager>().ToSelf().InSingletonScope();
            Bind<IMatchDevicesToolboxViewModel>().To<MatchDevicesToolboxViewModel>().InSingletonScope();
            Bind<IOnlineDevicesToolboxViewModel>().To<OnlineDevicesToolboxViewModel>().InSingletonScope();
        }
    }
}
