/*
 * Gallery view model for master panels. It holds a Caliburn.Micro BindableCollection of gallery
 * items and a list of selected device view models, and it creates, adds and clears panels and
 * updates panel menu items. It also handles ISessionChangedMessage through Caliburn.Micro's
 * IHandle.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;
using Utilities;

namespace Foundation.Interfaces
{
    public interface IMasterPanelGalleryViewModel : IHaveDefaultState, IDependency, IStringValidation,
                                                    Caliburn.Micro.IHandle<ISessionChangedMessage>,
                                                    IGalleryEvent
    {
        System.Collections.Generic.List<IDeviceViewModel> SelectedDevices { get; set; }

        bool DoDevicesHasMasterControlPanelType();
        void Create(object type);
        /// <summary>
        /// Omitting the last argument passes false for grantAccessPermissionsToCurrentUser.
        /// </summary>
        void AddMasterPanel(IGalleryHandle handle, bool isChannelMaster, bool launchPanel, PanelGenus panelGenus, bool grantAccessPermissionsToCurrentUser = false);
        BindableCollection<IGalleryItemModel> MasterPanelGallery { get; }
        void ClearAllPanels();
        /// <summary>
        /// This method takes its device list as an argument, separate from the SelectedDevices
        /// property.
        /// </summary>
        System.Collections.Generic.IList<IMasterControlPanelType> GetMasterControlPanelTypes(System.Collections.Generic.List<IDeviceViewModel> deviceViewModelList);
        void UpdatePanelsMenuItems();
    }
}
