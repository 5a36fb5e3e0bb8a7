/*
 * Empty marker interface; implementing it tags a type and adds no members.
 */
namespace Foundation.Interfaces
{
    public interface IIndicatorPackage
    {
    }
}
