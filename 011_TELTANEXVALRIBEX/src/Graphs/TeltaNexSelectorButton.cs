namespace TELTANEX.VALRIBEX.Graphs
{
    using TELTANEX.VALRIBEX.Controls;

    /// <summary>
    /// A button of a graph's selector, bound to the parameter it selects. It belongs to its
    /// selector: the panel designer neither copies nor deletes it on its own, and opens no
    /// parameter editor for it.
    /// </summary>
    public class TeltaNexSelectorButton : TeltaNexSVControl
    {
    }
}
