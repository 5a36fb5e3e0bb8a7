/*
 * Marker interface that extends IDependency and adds no members of its own.
 */
namespace Foundation.Interfaces
{
    public interface IMesaurementRibbonViewModel : IDependency
    {
    }
}
