using System.Collections.Generic;
using TELTANEX.VALRIBEX.Storage;

namespace Storage.Interfaces
{
    /// <summary>
    /// A rack or speaker container laid out in circuits; CircuitingChanged flips each time its
    /// circuits are rebuilt, so a view can tell it must redraw them.
    /// </summary>
    public interface IPMCircuitModel
    {
        bool CircuitingChanged { get; }
        ICircuit GetCircuitAtPosition(int column, int row);
        List<ICircuit> GetCircuits();
    }
}
