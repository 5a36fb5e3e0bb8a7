/*
 * Empty marker interface, implemented only to tag a type.
 */
namespace Foundation.Interfaces
{
    public interface ISingleLogicIndicatorViewModel
    {
    }
}
