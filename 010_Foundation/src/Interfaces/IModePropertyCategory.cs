namespace Foundation.Interfaces
{
    /// <summary>
    /// A view model whose properties are grouped under the mode category.
    /// </summary>
    public interface IModePropertyCategory
    {
    }
}
