/*
 * Lets callers register and unregister render update callbacks, and triggers a render update.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IAsynchronousLogicRenderer
    {
        void SubscribeForRenderUpdates(Action callback);
        void UnsubscribeForRenderUpdates(Action callback);
        void FireRenderUpdates();
    }
}
