using Foundation.Interfaces;

namespace ControlPanels
{
    /// <summary>
    /// Message that asks the custom panel gallery to act on one of its items (or, for
    /// <see cref="GalleryAction.Clear"/>, on all of them).
    /// </summary>
    public class GalleryItemEvent
    {
        public GalleryItemEvent(GalleryAction action, IGalleryItemModel galleryItem)
        {
            Action = action;
            GalleryItem = galleryItem;
        }

        public GalleryAction Action { get; private set; }

        public IGalleryItemModel GalleryItem { get; private set; }
    }
}
