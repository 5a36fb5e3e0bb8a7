/*
 * Gets and sets the CircuitDirection value of the implementing object.
 */
namespace Foundation.Interfaces
{
    public interface IHaveCircuitDirection
    {
        CircuitDirection CircuitDirection { get; set; }
    }
}
