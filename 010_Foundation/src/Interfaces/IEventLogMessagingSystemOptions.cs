/*
 * Declares no members; a class implements it without adding any code.
 */
namespace Foundation.Interfaces
{
    public interface IEventLogMessagingSystemOptions
    {
    }
}
