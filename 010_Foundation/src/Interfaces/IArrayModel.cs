namespace Foundation.Interfaces
{
    /// <summary>
    /// Decides whether the named device may be combined into the array.
    /// </summary>
    public interface IArrayModel
    {
        bool CanAllowCombination(string deviceName);
    }
}
