namespace Foundation
{
    /// <summary>
    /// A command with a step that a composite runs right after the command itself.
    /// </summary>
    public interface IPreProcessCommand : ICommand
    {
        bool ExecutePreProcess();
        bool UnexecutePreProcess();
    }
}
