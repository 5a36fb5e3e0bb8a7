using Foundation.Interfaces;
using Utilities;

namespace ControlPanels
{
    /// <summary>
    /// Used to register control panel form messages in the message system.
    /// </summary>
    public interface ICcpNamingHelper
    {
        /// <summary>
        /// Ties the form's message registration to its id, so call it before the form is renamed.
        /// </summary>
        void Register(FormId id, IListeningUnitSync<string> viewModelSync);
        /// <summary>
        /// Records a rename from oldName to newName so that it can be undone.
        /// </summary>
        void UpdateUndoStack(IListeningUnitSync<string> viewModelSync, string oldName, string newName);
    }
}
