/*
 * Venue view that removes given elements and opens or saves device files, with a Can property
 * beside each of the open and save calls.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IVenueViewModel
    {
        void RemoveElements(List<IVenueObject> items);
        bool CanOpenDeviceFile { get; }
        bool CanSaveDeviceFile { get; }
        void OpenDeviceFile();
        void SaveDeviceFile();
    }
}
