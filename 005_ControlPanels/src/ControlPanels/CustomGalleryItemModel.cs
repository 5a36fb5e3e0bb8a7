using System.Windows.Media;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;

namespace ControlPanels
{
    /// <summary>
    /// A custom panel's entry in the custom panel gallery, with the actions a custom panel offers.
    /// </summary>
    public class CustomGalleryItemModel : GalleryItemModel
    {
        public CustomGalleryItemModel(ImageSource image, IGalleryHandle handle, string key, IEventAggregator eventAggregator, IStringValidation validation, IOnlineWindowOrganizer onlineWindowOrganizer)
            : base(image, handle, key, validation)
        {
            GalleryMenuItems.AddRange(new[]
            {
                GalleryAction.Open, GalleryAction.Rename, GalleryAction.CreateFrom, GalleryAction.NewDeviceDesigner,
                GalleryAction.LinkToPanel, GalleryAction.Export, GalleryAction.Delete
            });
        }
    }
}
