namespace Foundation.Interfaces
{
    /// <summary>
    /// A product form with its own menu, merged into the host or shown when it floats.
    /// </summary>
    public interface ILegacyProductForm
    {
        void InitializeMergeMenu();
        void AdjustProductMenu(bool showMenu);
    }
}
