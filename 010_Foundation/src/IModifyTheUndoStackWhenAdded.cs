namespace Foundation
{
    public interface IModifyTheUndoStackWhenAdded
    {
    }
}
