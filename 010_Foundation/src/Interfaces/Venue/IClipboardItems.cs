/*
 * Declares an empty internal class with no members or behavior.
 */
namespace Foundation.Interfaces.Venue
{
    class IClipboardItems
    {
    }
}
