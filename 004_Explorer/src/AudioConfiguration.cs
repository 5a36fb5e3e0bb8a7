namespace Explorer
{
    /// <summary>
    /// Audio configuration modes; on the auxiliary display the combinable-rooms root is hidden.
    /// </summary>
    public enum AudioConfiguration
    {
        AuxiliaryDisplay,
    }
}
