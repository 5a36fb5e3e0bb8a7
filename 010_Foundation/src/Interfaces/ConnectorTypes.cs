/*
 * Declares no named members; only the default 0 exists uncast.
 */
namespace Foundation.Interfaces
{
    public enum ConnectorTypes
    {

    }
}
