using System.Drawing;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// The application as the node collection manager asks it for the part of the venue in view.
    /// </summary>
    public interface IApplication
    {
        Rectangle GetCurrentVenueViewRectangle();
    }
}
