namespace ControlPanels
{
    /// <summary>
    /// An object whose property categories access control can hide or lock for the current user.
    /// </summary>
    public interface ICategoryWithACPermission
    {
        bool IsCategoryHidden(string categoryName);
        bool IsCategoryEnabled(string categoryName);
    }
}
