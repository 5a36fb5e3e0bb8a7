/*
 * An empty interface body; implementing it adds only the type.
 */
namespace Foundation.Interfaces
{
    public interface IEventFilterUserStore
    {
    }
}
