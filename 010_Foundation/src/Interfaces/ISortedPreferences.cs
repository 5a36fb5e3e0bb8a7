namespace Foundation.Interfaces
{
    /// <summary>
    /// Marks the preferences that hold the user's sort choices.
    /// </summary>
    public interface ISortedPreferences
    {
    }
}
