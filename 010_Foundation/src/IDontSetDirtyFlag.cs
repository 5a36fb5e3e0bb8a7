namespace Foundation
{
    /// <summary>
    /// Marks a command that does not make the document dirty.
    /// </summary>
    public interface IDontSetDirtyFlag
    {
    }
}
