/*
 * Keeps an observable collection of user-created device infos that can be added to or deleted
 * from. It checks name use and generic speaker conflicts, and it imports, exports or clears the
 * library.
 */
using System.Collections.ObjectModel;

namespace Foundation.Interfaces
{
    public interface IDeviceInfoManager
    {
        ObservableCollection<IDeviceInfo> UserCreatedDevices { get; }
        void Add(IDeviceInfo deviceInfo);
        void Delete(IDeviceInfo deviceInfo);

        bool IsGenericSpeakerConflict(IDeviceInfo info);
        bool DeviceNameInUse(string model);
        void ImportLibrary();
        void ExportLibrary();
        void ClearLibrary();
    }
}
