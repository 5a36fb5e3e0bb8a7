namespace Foundation.Enumerations
{
    /// <summary>
    /// The part a parameter plays on a widget that takes two: the one it shows (Indication) or
    /// the one it reads and writes (GetSet). None for a parameter given no part.
    /// </summary>
    public enum StatevariableParameterType
    {
        None,
        Indication,
        GetSet,
    }
}
