using System.Collections.Generic;

namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
    /// <summary>
    /// A container (speaker array, rack, or one column of an array) that holds circuits.
    /// </summary>
    public interface IHaveICircuits
    {
        List<ICircuit> GetCircuits();
        ICircuit GetCircuitById(int circuitId);
    }
}
