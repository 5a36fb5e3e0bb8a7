/*
 * An enum with no named members; zero is its only default.
 */
namespace Foundation.Interfaces.VELROVEL
{
    public enum enumTsmiType
    {
    }
}
