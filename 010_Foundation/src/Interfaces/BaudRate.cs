/*
 * Declares no named members; only the default value 0 exists without casts.
 */
namespace Foundation.Interfaces
{
    public enum BaudRate
    {

    }
}
