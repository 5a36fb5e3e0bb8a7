using System.Windows;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Classes using this interface supply a window with knowledge about the full
    /// size of their owner. This is used for grid injection, and returning true
    /// just for grid injection purposes, however, it would be a bug to add it to any
    /// custom surface controls that subclass something that is having a new
    /// ability to have their surface asked their dimensions. I don't expect
    /// this will ever cause problems because I don't anticipate people subclassing
    /// grid and relying on this semantic.
    /// </summary>
    public interface IHaveAssociatedSurface
    {
        /// <summary>
        /// Screen key of the surface that provides the owner's full size.
        /// </summary>
        IWireSurfaceScreenKey AssociatedSurface { get; set; }
        /// <summary>
        /// True while the associated surface is unsettled.
        /// </summary>
        bool MyAssociatedSurfaceIsInTurmoil { get; }
    }
}
