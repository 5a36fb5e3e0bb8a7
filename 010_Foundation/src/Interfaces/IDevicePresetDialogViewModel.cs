/*
 * Declares a disposable preset dialog model that is initialized in store or non-store mode and
 * given its list of devices.
 */
using System;
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IDevicePresetDialogViewModel : IDisposable
    {
        void Initialize(bool isStoreDialog);
        void SetDevices(List<IVenueDevice> devices);
    }
}
