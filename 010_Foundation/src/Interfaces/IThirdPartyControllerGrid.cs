namespace Foundation.Interfaces
{
    /// <summary>
    /// Marks a grid that a third party controller can drive.
    /// </summary>
    public interface IThirdPartyControllerGrid
    {
    }
}
