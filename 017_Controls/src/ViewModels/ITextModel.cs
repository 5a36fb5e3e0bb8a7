namespace Controls.ViewModels
{
    using System.Windows.Media;

    /// <summary>
    /// The data of a text element (text label or note) on the venue surface.
    /// </summary>
    public interface ITextModel
    {
        Brush Foreground { get; set; }

        int FontSize { get; set; }

        /// <summary>
        /// True for a plain text label, which is removed when its text is cleared.
        /// </summary>
        bool IsTextModel { get; }
    }
}
