/*
 * Declares a rename for link folders that is meant to be recorded for undo.
 */
namespace Foundation.Interfaces
{
    public interface IHiQnetLinkFolderModelUndo
    {
        void UndoableRenameLinkFolder(string newName);
    }
}
