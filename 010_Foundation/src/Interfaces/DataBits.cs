/*
 * Declares no named members; only default 0 exists without casts.
 */
namespace Foundation.Interfaces
{
    public enum DataBits
    {

    }
}
