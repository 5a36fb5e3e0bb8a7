using System;
using System.Collections.ObjectModel;
using Foundation;
using Foundation.Interfaces;

using Explorer.ViewModels;

using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Controls.Models;

using PMComponents.Interfaces;
using PMComponents.ViewModels;
using Storage.Models;
using Venue.ViewModels;

namespace PMShell
{
    public class PMVenueViewModelFactory : IPMVenueViewModelFactory
    {
        /// <summary>
        /// The view model that shows the venue item on the surface, resolved through the composition
        /// root with the model and surface as the "model" and "parent" constructor arguments: a rack
        /// (virtual racks too) gets the rack panel, an array the speaker array, a distributed fill
        /// its grid; a device the view model its product calls for.
        /// </summary>
        public IVenueObject Create(IVenueItem model, ISurface parent)
        {
            var modelArg = new Tuple<string, object>("model", model);
            var parentArg = new Tuple<string, object>("parent", parent);

            if (model is PMRackModel)
                return PMCompositionRoot.Instance.Resolve(typeof(PMVRackViewModel), modelArg, parentArg) as IVenueObject;
            if (model is PMArrayModel)
                return PMCompositionRoot.Instance.Resolve(typeof(PMSpeakerArrayViewModel), modelArg, parentArg) as IVenueObject;
            if (model is DistributedFill)
                return PMCompositionRoot.Instance.Resolve(typeof(DistributedFillViewModel), modelArg, parentArg,
                    new Tuple<string, object>("nodeAddresses", new ObservableCollection<NodeAddressWrapper>())) as IVenueObject;

            var device = model as IVenueDevice;
            if (device == null)
            {
                TelnetLog.Fail("No view model for venue item {0}", model);
                return null;
            }
            return PMCompositionRoot.Instance.Resolve(DeviceViewModelType(device.ProductInfo), modelArg, parentArg) as IVenueObject;
        }

        /// <summary>
        /// Passive speakers get the shell device, amplifiers the Crown amplifier view model, processors
        /// the processor view model, and every other product the plain device view model.
        /// </summary>
        private static Type DeviceViewModelType(IProductInfo product)
        {
            if (product == null) return typeof(IDeviceViewModel);
            if (product.IsPassive) return typeof(IPassiveDeviceViewModel);
            switch (product.Category)
            {
                case DeviceCategory.Amplifier:
                    return typeof(ICrownDRADETIADeviceViewModel);
                case DeviceCategory.SoundWeb:
                    return typeof(IPMProcessorDeviceViewModel);
                default:
                    return typeof(IDeviceViewModel);
            }
        }

        /// <summary>
        /// The virtual rack that shows a rack's devices, built on the same model and surface.
        /// </summary>
        public ICollectionViewModel CreateAdler(INodeCollection model, ISurface parent)
        {
            return PMCompositionRoot.Instance.Resolve(typeof(VRackViewModel),
                new Tuple<string, object>("model", model), new Tuple<string, object>("parent", parent)) as ICollectionViewModel;
        }

        /// <summary>
        /// Venue objects and collection view models go back to the composition root that resolved
        /// them.
        /// </summary>
        public void Release(IVenueObject instance)
        {
            PMCompositionRoot.Instance.Release(instance);
        }

        public void Release(Foundation.Interfaces.ICollectionViewModel instance)
        {
            PMCompositionRoot.Instance.Release(instance);
        }
    }
}
