namespace ControlPanels
{
    /// <summary>
    /// Used for filtering compatable panels
    /// </summary>
    public enum CompatablePanelMatch
    {
        /// <summary>
        /// Two or more components must match
        /// </summary>
        MATCH_TWO_PLUS, 
        /// <summary>
        /// All components must match
        /// </summary>
        MATCH_ALL  
    }
}
