namespace Controls.ViewModels
{
    /// <summary>
    /// The docked media-file browser.
    /// </summary>
    public interface IBrowserTreeViewModel
    {
    }
}
