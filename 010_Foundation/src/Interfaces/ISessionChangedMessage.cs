/*
 * Marker interface with no members; a message type implements it as a tag.
 */
namespace Foundation.Interfaces
{
    public interface ISessionChangedMessage
    {
    }
}
