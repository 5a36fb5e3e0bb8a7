namespace Foundation.Interfaces
{
    /// <summary>
    /// A restriction-change message that also says whether entry is allowed.
    /// </summary>
    public interface ICanEnterChangedMessage : IRestrictionChangedMessage
    {
        /// <summary>
        /// True if the viewmodel can handle the IRestrictionChangedMessage
        /// </summary>
        bool CanEnter { get; }
    }
}
