using System;
using Foundation.Interfaces;

namespace AccessControl
{
    /// <summary>
    /// The event-log filters a user keeps; a copied user gets its own store.
    /// </summary>
    [Serializable]
    public class EventFilterUserStore : IEventFilterUserStore
    {
        public EventFilterUserStore()
        {
        }

        public EventFilterUserStore(IEventFilterUserStore store)
        {
        }
    }
}
