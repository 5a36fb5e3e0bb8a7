/*
 * Dialog state that holds a selected processing object view model and a display name.
 */
namespace Foundation.Interfaces
{
    public interface IChannelNameDialog
    {
        IProcessingObjectViewModel SelectedPO { get; set; }
        string DisplayName { get; set; }
    }
}
