namespace Foundation.Interfaces
{
    /// <summary>
    /// Raised when the mode of an amplifier has changed.
    /// </summary>
    public delegate void AmpModeChangeEvent(object sender);
}
