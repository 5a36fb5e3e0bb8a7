namespace ControlPanels
{
    /// <summary>
    /// Menu entries of the panel designer that head a list instead of running a command.
    /// </summary>
    public enum DummySubItem
    {
        NewLink,
    }
}
