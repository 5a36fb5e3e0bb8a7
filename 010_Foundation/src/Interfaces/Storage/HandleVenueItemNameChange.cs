using Utilities;
using Foundation.Interfaces;
namespace Foundation.Interfaces.Storage
{
    /// <summary>
    /// Defines the NameChangedHandler delegate
    /// </summary>
    public delegate void NameChangedHandler(IVenueItem item, string oldName, string newName);

    /// <summary>
    /// Defines the <see cref="IHandleVenueItemNameChange" />
    /// </summary>
    public interface IHandleVenueItemNameChange
    {
        #region Events
        /// <summary>
        /// Passes the item together with its old and new names, so handlers can remap anything
        /// keyed by the old name.
        /// </summary>
        event NameChangedHandler NameChanged;
        #endregion Events
    }
}
