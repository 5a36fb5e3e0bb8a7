/*
 * Collection contract notified of element additions and removals by path, and of name, id, state
 * and model data changes. ElementIdChanged also receives the old ushort address, and Update and
 * the contained device list complete it.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Storage;

namespace PMComponents.Interfaces
{
    public interface IViewModelCollection
    {
        void ElementAdded(string path, IViewModel elementModel);
        void ElementRemoved(string path, IViewModel elementModel);
        void ElementNameChanged(IViewModel model);
        void ElementIdChanged(IViewModel model, ushort oldAddress);
        void ElementStateChanged(IViewModel model);
        void ModelDataChanged(string path);
        void Update();
        List<IVenueObject> ContainedDeviceVMs { get; }
    }
}
