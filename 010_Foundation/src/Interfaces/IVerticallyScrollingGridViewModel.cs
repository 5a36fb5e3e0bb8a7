namespace Foundation.Interfaces
{
    /// <summary>
    /// Marks a grid view model whose rows scroll vertically.
    /// </summary>
    public interface IVerticallyScrollingGridViewModel
    {
    }
}
