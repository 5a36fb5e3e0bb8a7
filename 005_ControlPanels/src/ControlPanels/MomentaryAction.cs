namespace ControlPanels
{
    /// <summary>
    /// This enumeration is used to drive the action of the
    /// momentary buttons (store and recall).
    /// </summary>
    internal enum MomentaryAction
    {
        /// <summary>
        /// Store action.
        /// </summary>
        Store,

        /// <summary>
        /// Recall action.
        /// </summary>
        Recall
    }
}
