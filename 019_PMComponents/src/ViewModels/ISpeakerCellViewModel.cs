/*
 * Read-only binding surface for a speaker cell's circuiting display. Most members come in two
 * parallel sets suffixed 1 and 2. Each set covers visibilities, button toggles, shared and
 * illegal-configuration flags, jumper enablement, colors, bus stroke thickness, and connector and
 * bus geometries. An implementation must keep both sets consistent, because a view binds each
 * suffix independently.
 */
using System.Windows;
using System.Windows.Media;

namespace PMComponents.ViewModels
{
    public interface ISpeakerCellViewModel
    {
        /// <summary>
        /// The jumper offset, the centre cell margin and the two column visibility flags further
        /// down are the only members without a 1 and 2 variant.
        /// </summary>
        double CircuitJumperOffset { get; }
        Thickness CenterCellMargin { get; }
        Visibility CircuitVisibility1 { get; }
        Visibility CircuitVisibility2 { get; }
        bool HasSharedCircuit1 { get; }
        bool HasSharedCircuit2 { get; }
        bool CircuitingButtonToggle1 { get; }
        bool CircuitingButtonToggle2 { get; }
        Visibility CircuitConnectorVisibility1 { get; }
        Visibility CircuitConnectorVisibility2 { get; }
        Visibility CircuitBusVisibility1 { get; }
        Visibility CircuitBusVisibility2 { get; }
        Color CircuitConnectorColor1 { get; }
        Color CircuitConnectorColor2 { get; }
        Color CircuitBusColor1 { get; }
        Color CircuitBusColor2 { get; }
        bool HasIllegalCircuitingConfiguration1 { get; }
        bool HasIllegalCircuitingConfiguration2 { get; }
        bool CircuitJumperEnabled1 { get; }
        bool CircuitJumperEnabled2 { get; }
        int BusStrokeThickness1 { get; }
        int BusStrokeThickness2 { get; }
        bool IsGsoeColumn0Visible { get; }
        bool IsGsoeColumn2Visible { get; }
        Geometry CircuitConnectorGeometry1 { get; }
        Geometry CircuitConnectorGeometry2 { get; }
        Geometry CircuitBusGeometry1 { get; }
        Geometry CircuitBusGeometry2 { get; }
    }
}
