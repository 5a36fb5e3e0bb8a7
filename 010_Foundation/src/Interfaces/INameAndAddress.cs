/*
 * Pairs a name with a ushort address, adds a read-only formatted name, and persists through
 * ILinqXml.
 */
namespace Foundation.Interfaces
{
    public interface INameAndAddress : ILinqXml
    {
        string Name { get; set; }
        ushort Address { get; set; }
        string FormattedName { get; }
	}
}
