/*
 * View model that holds which circuit indication type is shown for speakers and for racks.
 */
namespace Foundation.Interfaces
{
    public interface ISetSpeakerTuningsViewModel
    {
        Foundation.Enumerations.CircuitIndications SpeakerCircuitTypeShown { get; set; }
        Foundation.Enumerations.CircuitIndications RackCircuitTypeShown { get; set; }
    }
}
