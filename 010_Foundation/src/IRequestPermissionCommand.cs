/*
 * Extends ICommand with a boolean permission query taking an isUndo flag.
 */
namespace Foundation
{
    public interface IRequestPermissionCommand : ICommand
    {
        bool RequestPermission(bool isUndo);
    }
}
