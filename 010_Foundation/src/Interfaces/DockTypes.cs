/*
 * Undocked, the only member, is 0 and the default.
 */
namespace Foundation.Interfaces
{
    public enum DockTypes
    {
        Undocked,
    }
}
