/*
 * Has one member, DM, which is 0 and the default.
 */
namespace Foundation.Interfaces
{
    public enum ArchitectureType
    {
        DM,
    }
}
