/*
 * Declares no members; IDisplayEventLog derives from it and inherits nothing.
 */
namespace Foundation.Interfaces
{
    public interface IDependency
    {
    }
}
