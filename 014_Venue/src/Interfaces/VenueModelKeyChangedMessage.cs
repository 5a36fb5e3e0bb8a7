using Foundation.Interfaces;

namespace Venue
{
    /// <summary>
    /// A venue element is now registered under a new key.
    /// </summary>
    public class VenueModelKeyChangedMessage
    {
        public IVenueElementKey OldKey { get; set; }
        public IVenueElementKey NewKey { get; set; }
    }
}
