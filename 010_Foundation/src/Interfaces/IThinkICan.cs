namespace Foundation.Interfaces
{
    /// <summary>
    /// Marks a surface that finds an open spot for a control it places.
    /// </summary>
    public interface IThinkICan
    {
    }
}
