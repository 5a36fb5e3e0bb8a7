namespace Foundation.Interfaces
{
    /// <summary>
    /// Duplicate commands for the selected items on a surface.
    /// </summary>
    public interface IDuplicate
    {
        bool CanDuplicate();
        void DuplicateCommand();
        bool CanDuplicateSpecial();
        void DuplicateSpecialCommand();
    }
}
