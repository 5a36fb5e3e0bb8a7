namespace Foundation
{
    /// <summary>
    /// A command that, when added, may cancel or replace an earlier matching command on the undo stack.
    /// </summary>
    public interface IModifyTheUndoStackWhenAdded : ICommand
    {
        bool ShouldTheUndoStackBeModified(IModifyTheUndoStackWhenAdded possibleCorrespondingCommand, out ICommand replacementCommand);
    }
}
