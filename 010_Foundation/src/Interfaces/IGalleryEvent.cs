/*
 * Publishes notifications when gallery items are added, removed or renamed, each through its own
 * delegate type.
 */
using Foundation.Events;

namespace Foundation.Interfaces
{
    public interface IGalleryEvent
    {
        event GalleryItemAddedDelegate GalleryItemAdded;
        event GalleryItemRemovedDelegate GalleryItemRemoved;
        event GalleryItemRenamedDelegate GalleryItemRenamed;
    }
}
