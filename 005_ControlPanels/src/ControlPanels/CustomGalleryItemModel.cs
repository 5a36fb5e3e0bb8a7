using System.Windows.Media;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;

namespace ControlPanels
{
    /// <summary>
    /// A custom panel's entry in the custom panel gallery, with the actions a custom panel offers.
    /// An action is sent to the gallery as a <see cref="GalleryItemEvent"/>.
    /// </summary>
    public class CustomGalleryItemModel : GalleryItemModel
    {
        private readonly IEventAggregator _eventAggregator;

        public CustomGalleryItemModel(ImageSource image, IGalleryHandle handle, string key, IEventAggregator eventAggregator, IStringValidation validation, IOnlineWindowOrganizer onlineWindowOrganizer)
            : base(image, handle, key, validation)
        {
            _eventAggregator = eventAggregator;
            GalleryMenuItems.AddRange(new[]
            {
                GalleryAction.Open, GalleryAction.Rename, GalleryAction.CreateFrom, GalleryAction.NewDeviceDesigner,
                GalleryAction.LinkToPanel, GalleryAction.Export, GalleryAction.Delete
            });
        }

        /// <summary>
        /// Sends the action to the gallery for this item.
        /// </summary>
        public void DoAction(GalleryAction action)
        {
            _eventAggregator.Publish(new GalleryItemEvent(action, this));
        }
    }
}
