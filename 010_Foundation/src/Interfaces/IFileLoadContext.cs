namespace Foundation.Interfaces
{
    /// <summary>
    /// Declared while a venue file is being loaded.
    /// </summary>
    public interface IFileLoadContext : IGlobalContext
    {
    }
}
