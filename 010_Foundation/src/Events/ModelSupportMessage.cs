using Foundation.Interfaces;

namespace Foundation.Events
{
    /// <summary>
    /// The venue model added, removed, deleted or created an element; surfaces showing it follow.
    /// </summary>
    public class ModelSupportMessage
    {
        public IVenueItem Model { get; set; }
        public SurfaceAction Action { get; set; }
    }
}
