namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// Marks a widget that draws a list box of its values.
    /// </summary>
    public interface IHProHasListBoxComp
    {
    }
}
