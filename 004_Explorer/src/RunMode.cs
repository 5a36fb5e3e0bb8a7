namespace Explorer
{
    /// <summary>
    /// Top-level run modes the explorer items check to decide what they show and allow.
    /// </summary>
    public enum RunMode
    {
        Offline,
        SoundwebLondon,
        AuxiliaryDisplay,
    }
}
