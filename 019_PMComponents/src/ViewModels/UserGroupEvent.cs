/*
 * Carries the Modes value describing a user group event.
 */
namespace PMComponents.ViewModels
{
    public class UserGroupEvent
    {
        public Modes Mode { get; set; }
    }
}
