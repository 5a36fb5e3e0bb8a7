namespace PMShell
{
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Storage;

    /// <summary>
    /// The state-variable function factory the application module registers.
    /// </summary>
    public class SVFunctionFactory : ISVFunctionFactory
    {
        public ISVFunction MakeRecallVenuePresetFunction(string name, ushort venuePresetNumber)
        {
            return new RecallVenuePresetFunction(name, venuePresetNumber);
        }

        /// <summary>
        /// An entry of the venue preset group: running it recalls its venue preset.
        /// </summary>
        private class RecallVenuePresetFunction : ISVFunction
        {
            private readonly string _name;
            private readonly ushort _presetNumber;

            public RecallVenuePresetFunction(string name, ushort presetNumber)
            {
                _name = name;
                _presetNumber = presetNumber;
            }

            public void Execute()
            {
                if (Presets.VenuePresetRecall != null)
                {
                    Presets.VenuePresetRecall.RecallVenuePreset(_presetNumber);
                }
            }

            public override string ToString()
            {
                return _name;
            }
        }
    }
}
