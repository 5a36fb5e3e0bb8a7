namespace Foundation
{
    /// <summary>
    /// An undoable step kept on the Caretaker's stacks. Each returns false when it could not run.
    /// </summary>
    public interface ICommand
    {
        bool Execute();
        bool Unexecute();
    }
}
