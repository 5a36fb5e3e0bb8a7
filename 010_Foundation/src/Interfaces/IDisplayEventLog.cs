/*
 * Shows the event log through the window governor that the caller passes in.
 */
namespace Foundation.Interfaces
{
    public interface IDisplayEventLog : IDependency
    {
        void Display(IWindowGovernor windowGovernor);
    }
}
