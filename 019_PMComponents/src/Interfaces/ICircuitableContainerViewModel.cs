/*
 * Contract for a circuitable rack or speaker container view model. It combines the rack-or-speaker
 * collection members and rack regions with a circuit grid model, aliased view models and aliased
 * columns, and flags for content and circuit legality. It also gives layout values: a WPF Point
 * location, an integer height and a suggested rack offset as a Vector.
 */
using System.Collections.Generic;
using System.Windows;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;

namespace PMComponents.Interfaces
{
    public interface ICircuitableContainerViewModel : IRackOrSpeakerCollectionViewModel, IHaveRackRegions
    {
        string NameLabel { get; }
        CircuitableGriddedNodeCollection CircuitGridModel { get; }
        List<ICircuitableContainerViewModel> GetAliasedViewModels();
        List<IConfigByLAC> GetAliasedColumns(int columnNumber);
        bool ContainsPassiveDevices { get; }
        bool HasPoweredSpeakers { get; }
        bool IsEmpty { get; }
        bool HasIllegalCircuitingConfiguration { get; }
        bool HasRearFiringSpeakers { get; }
        Point Location { get; }
        int Height { get; }
        Vector SuggestedRackOffset { get; }
    }
}
