namespace TELTANEX.VALRIBEX.Controls.Interfaces
{
    /// <summary>
    /// A widget that a panel can generate for the parameters dropped on it; it takes the text the
    /// panel gives it.
    /// </summary>
    public interface IGenerateControlFromPanel
    {
        string ControlGenerationText { set; }
    }
}
