using System.Linq;
using Caliburn.Micro;
using Foundation.Interfaces;
using Foundation.Interfaces.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Holds the venue's recall collection and recalls a venue preset: the parameter preset chosen
    /// for it in each group is recalled, and the venue preset group state variable shows it.
    /// </summary>
    public class VenuePresetRecallManager : IVenuePresetRecall, IVenuePresetRecallService
    {
        private readonly MasterVenueRecallCollection _venueRecalls;

        public VenuePresetRecallManager(IFunctionStateVariableFactory fsvFactory, ISVFunctionFactory functionFactory, IControlLinkManager clm, IEventAggregator events)
        {
            _venueRecalls = new MasterVenueRecallCollection(fsvFactory, functionFactory, clm, events);
            // Registers this instance as the shared venue preset recall; a later instance replaces it.
            Presets.VenuePresetRecall = this;
        }

        public MasterVenueRecallCollection GetVenuePresetCollection()
        {
            return _venueRecalls;
        }

        public void Initialize()
        {
            _venueRecalls.Initialize();
        }

        public void RecallVenuePreset(ushort presetIndex)
        {
            // A number the venue has no recall for does nothing.
            if (!_venueRecalls.Contains(presetIndex))
            {
                return;
            }
            foreach (var groupPresets in _venueRecalls.ParameterPresetStore.Values)
            {
                // Groups set to "None" (no key) keep their current values.
                var chosen = groupPresets.FirstOrDefault(p => p.PresetNumber == presetIndex);
                if (chosen != null && chosen.PresetKey != null)
                {
                    PresetServiceProvider.Instance.RecallPreset(chosen.PresetKey);
                }
            }
            if (_venueRecalls.PresetGroupSV != null)
            {
                _venueRecalls.SetPresetGroupSVValue(presetIndex);
            }
        }

        public string[] GetVenuePresets()
        {
            // Each reads "number : name", as the venue preset functions are labelled.
            return _venueRecalls.Collection.Cast<MasterVenueRecall>().OrderBy(v => v.uVenueRecall)
                .Select(v => v.uVenueRecall + " : " + v.Name).ToArray();
        }
    }
}
