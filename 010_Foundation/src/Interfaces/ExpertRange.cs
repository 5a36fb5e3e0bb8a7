/*
 * An enum with no named members; default(ExpertRange) is 0, which has no name.
 */
namespace Foundation.Interfaces
{
    public enum ExpertRange
    {

    }
}
