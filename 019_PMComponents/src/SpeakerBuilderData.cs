/*
 * Holds the fixed prompt texts and image keys shared by the speaker builder wizard.
 */
namespace PMComponents
{
    public static class SpeakerBuilderData
    {
        public static readonly string GenericImages = "GenericImages";
        public static readonly string PassiveImage = "1Way";
        public static readonly string BiAmpImage = "2Way";
        public static readonly string TriAmpImage = "3Way";
        public static readonly string QuadAmpImage = "4Way";
        public static readonly string SelectSpeakerTypeText = "Choose the type of loudspeaker that you would like to add and the kind of amplifiers that will power it.";
        public static readonly string SelectSpeakerImageText = "Select an image to display for this loudspeaker.";
        /// <summary>
        /// The placeholder receives the display name of the amplifier now being configured.
        /// </summary>
        public static readonly string ChoosePresetFileText = "Choose a preset file for the {0} and the channel to copy for each band on this loudspeaker.";
        public static readonly string SelectBandpassesText = "Select the different bandpasses used on this loudspeaker.";
        /// <summary>
        /// The placeholder takes an image key such as "3Way", giving a pack URI into the PMShell
        /// assembly's Generic Speakers resources.
        /// </summary>
        public static readonly string ImagePath = "pack://application:,,,/PMShell;component/Resources/Generic Speakers/{0}.png";
    }
}
