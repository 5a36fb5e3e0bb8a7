namespace TELTANEX.VALRIBEX.Graphs
{
    /// <summary>
    /// A graph widget: it clears its own parameter bindings when the panel clears a selection's.
    /// </summary>
    public interface IGraph
    {
        void ClearAllParameters();
    }
}
