/*
 * An enum with no named members; zero is its only default.
 */
namespace Foundation.Interfaces
{
    public enum enumDeviceType
    {

    }
}
