/*
 * Declares a per-room callback registry: callbacks subscribe and unsubscribe by room key, and a
 * fire method takes a room combine PO key.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IConglomeratePanelChangeService
    {
        void SubscribeForConglomeratePanelInternalChange(IVenueElementKey roomKey, Action callback);
        void UnsubscribeForConglomeratePanelInternalChange(IVenueElementKey roomKey, Action callback);
        void FireNotificationOnConglomeratePanels(IVenueElementKey roomCombinePoKey);
    }
}
