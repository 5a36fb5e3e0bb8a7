namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// Marks a widget that draws a list box of its values; its list box reports a choice made
    /// with the mouse or keys through SelectedIndex.
    /// </summary>
    public interface IHProHasListBoxComp
    {
        int SelectedIndex { get; set; }
    }
}
