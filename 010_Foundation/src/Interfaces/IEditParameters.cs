namespace Foundation.Interfaces
{
    /// <summary>
    /// Editing and removing the parameters attached to the selected controls.
    /// </summary>
    public interface IEditParameters
    {
        bool CanEditParameters();
        void EditParametersCommand();
        bool CanRemoveParameters();
        void RemoveParametersCommand();
    }
}
