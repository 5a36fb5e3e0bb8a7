/*
 * Declares events for a panel being added, removed, changed or renamed. It renames by old and new
 * name, with a separate check of whether that rename is allowed.
 */
using Utilities;

namespace Foundation.Interfaces
{
    public interface ICustomPanelNotification
    {
        event CustomPanelChanged PanelAdded;
        event CustomPanelChanged PanelRemoved;
        event CustomPanelChanged PanelChanged;
        event PanelNameChanged PanelNameChanged;
        bool RenamePanel(string oldName, string newName);
        bool CanRenamePanel(string oldName, string newName);
    }
}
