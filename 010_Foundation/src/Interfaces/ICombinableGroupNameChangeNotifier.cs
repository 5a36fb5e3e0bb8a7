/*
 * Fires name change notifications and lets Action callbacks subscribe to or unsubscribe from them.
 */
using System;

namespace Foundation.Interfaces
{
    public interface ICombinableGroupNameChangeNotifier
    {
        void FireNameChangeNotification();
        void SubscribeForNameChangeNotification(Action callback);
        void UnsubscribeForNameChangeNotification(Action callback);
    }
}
