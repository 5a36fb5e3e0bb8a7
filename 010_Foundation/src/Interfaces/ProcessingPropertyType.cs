/*
 * An enum with no named members; only zero is its default.
 */
namespace Foundation.Interfaces
{
    public enum ProcessingPropertyType
    {

    }
}
