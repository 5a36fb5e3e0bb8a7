/*
 * Re-initializes the circuit associations of a venue item, and defers that work while a file is
 * loading. A compositable item re-initializes each of its aliased items, or itself, that
 * implements IInitializeCircuitAssociations; otherwise only a Rack is handled. The file-load
 * notifier is looked up and subscribed on the first call only, and all later calls share it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Utilities;

namespace PMComponents.ViewModels
{
    public static class PMContainerPanelViewModelEx
    {        
        static IFileLoadNotifier _fileLoadNotifier;

        //RFO: 230
        public static void UpdateCircuiting(this IVenueItem collection)
        {
            if(_fileLoadNotifier==null)
            {
                _fileLoadNotifier = ServiceLocator.Instance.GetService<IFileLoadNotifier>();
                // The subscribed callback captures the collection from that first call; later
                // calls with other collections add no subscriptions.
                _fileLoadNotifier.Subscribe(() => UpdateCircuitingForContainer(collection), 0);
            }

            if (!_fileLoadNotifier.IsFileLoading)
            {
                UpdateCircuitingForContainer(collection);
            }

        }

        private static void UpdateCircuitingForContainer(IVenueItem collection)
        {            
            var c = collection as ICompositable;
            if(c!=null)
            {
                var toInit = Composite.GetAliasedItemsOrSelf(c).OfType<IInitializeCircuitAssociations>();
                foreach (var i in toInit)
                {
                    i.ReInitializeCircuiting();
                }
            }
            else
            {
                //Could just be Systems/Rack and not necessarily ICompositable
                var r = collection as Rack;
                if(r!=null)
                {
                    r.ReInitializeCircuiting();
                }
            }
        }
    }
}
