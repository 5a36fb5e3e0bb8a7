namespace Foundation.Interfaces
{
    /// <summary>
    /// Saved state of an object, for undo and paste.
    /// </summary>
    public interface IMemento
    {
        object GetState();
        void SetState(object state);
    }
}
