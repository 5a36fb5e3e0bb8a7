/*
 * Disposable view contract pairing a device view model with its VenueElement.
 */
using System;
using Foundation.Interfaces;
using PMComponents.Views;

namespace PMComponents.Interfaces
{
    public interface IDeviceView : IDisposable
    {
        IDeviceViewModel DeviceViewModel { get; }
        VenueElement VElement { get; }
    }
}
