namespace Foundation.Interfaces
{
    /// <summary>
    /// A document whose contents can all be selected; call SelectAll only when CanSelectAll is true.
    /// </summary>
    public interface IEdit
    {
        void SelectAll();
        bool CanSelectAll { get; }
    }
}
