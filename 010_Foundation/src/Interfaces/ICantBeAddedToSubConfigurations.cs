/*
 * An empty interface: classes implement it without adding any methods or properties.
 */
namespace Foundation.Interfaces
{
    public interface ICantBeAddedToSubConfigurations
    {
    }
}
