/*
 * An empty class that carries no data, so receivers can act only on its type.
 */
namespace Foundation
{
    public class ApplicationPreferencesEvent
    {
    }
}
