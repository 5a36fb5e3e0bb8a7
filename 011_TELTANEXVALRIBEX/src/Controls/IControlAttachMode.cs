namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// A panel control that tells why it is not attached to its parameters.
    /// </summary>
    public interface IControlAttachMode
    {
        /// <summary>Why the control is not attached; empty when it is.</summary>
        string AlertString { get; }

        /// <summary>Set when the control's alert is not shown.</summary>
        bool OverrideAlert { get; }
    }
}
