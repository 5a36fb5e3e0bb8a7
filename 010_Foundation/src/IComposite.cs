namespace Foundation
{
    /// <summary>
    /// A command made of child commands, taken as one undo step.
    /// </summary>
    public interface IComposite
    {
        void Add(ICommand child);
        bool CanAdd(ICommand child);
        void Remove(ICommand child);
        void Replace(ICommand childToBeReplaced, ICommand childToReplaceWith);
        ICommand GetChild(int i);
        int Count { get; }
    }
}
