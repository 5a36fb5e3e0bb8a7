namespace Foundation.Interfaces
{
    /// <summary>
    /// An item that can tell whether cutting it loses anything that depends on it.
    /// </summary>
    public interface ISafeCutCheck
    {
        IGuardMethodResults SlowlyGenerateCanSafeCutReport { get; }
    }
}
