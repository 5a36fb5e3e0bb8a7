namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Tells whether a state variable may be controlled by a third-party controller.
    /// </summary>
    public interface IThirdPartyControllerConverter
    {
        bool IsThirdPartyControlAllowed(StateVariable sv);
    }
}
