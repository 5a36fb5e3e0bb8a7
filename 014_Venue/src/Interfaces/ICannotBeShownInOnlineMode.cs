namespace Venue
{
    /// <summary>
    /// A window that cannot be shown in online mode; the online window organizer leaves it hidden.
    /// </summary>
    public interface ICannotBeShownInOnlineMode
    {
    }
}
