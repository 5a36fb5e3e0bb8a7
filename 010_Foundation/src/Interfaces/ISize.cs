namespace Foundation.Interfaces
{
    /// <summary>
    /// Sizing commands for the selected items on a surface.
    /// </summary>
    public interface ISize
    {
        bool CanSize();
        void SizeToGridCommand();
        void MakeSameWidthCommand();
        void MakeSameHeightCommand();
        void MakeSameUniformCommand();
    }
}
