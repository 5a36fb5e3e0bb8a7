/*
 * Rack addressing contract: Initialize takes address information plus container view models that
 * default to null, and the associated information and a cancellation flag are exposed.
 */
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;
using PMComponents.ViewModels;

namespace PMComponents.Interfaces
{
    public interface IAddressRacksViewModel
    {
        IPMRackAddressInformation AssociatedRackAddressInfo { get; }
        bool IsOperationCanceled { get; }
        void Initialize(IPMRackAddressInformation rackInfo, List<ICircuitableContainerViewModel> viewModels = null);
    }
}
