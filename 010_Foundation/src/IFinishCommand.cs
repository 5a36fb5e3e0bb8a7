namespace Foundation
{
    /// <summary>
    /// A command with a finishing step that a composite runs after all its children have run.
    /// </summary>
    public interface IFinishCommand : ICommand
    {
        bool ExecuteFinish();
        bool UnexecuteFinish();
    }
}
