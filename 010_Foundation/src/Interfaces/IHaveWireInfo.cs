/*
 * Exposes one read-only flag that reports whether the implementer has wires.
 */
namespace Foundation.Interfaces
{
    public interface IHaveWireInfo
    {
        bool HasWires { get; }
    }
}
