/*
 * Holds one shared SpeakerModel instance per supported model and powered-input pair, each built
 * through the enum constructors when the class is first used, so Family and IsSub are already set.
 * SpeakerModel equality compares only Model and PoweredInput, so an instance parsed from a name or
 * rebuilt from a hash equals the matching entry here. SpeakerModel.IsLinkedSubModel compares
 * against two of these entries.
 */
namespace TELTANEX.VALRIBEX.Storage
{
    public static class SpeakerModels
    {
        /// <summary>
        /// Model.NONE gives Family.NONE and IsSub false.
        /// </summary>
        public static SpeakerModel Empty =
            new SpeakerModel(Model.NONE);

        public static SpeakerModel VT4889 =
            new SpeakerModel(Model.VT4889);

        /// <summary>
        /// Has the same Model as VT4889 but a different PoweredInput, so the two are not equal;
        /// this one's Family is DPDA, not VerTec, and it prints as "VT4889ADP-DA".
        /// </summary>
        public static SpeakerModel VT4889ADP_DA =
            new SpeakerModel(Model.VT4889, PoweredInput.DPDA);

        public static SpeakerModel VT4888 =
            new SpeakerModel(Model.VT4888);

        public static SpeakerModel VT4888DP_DA =
            new SpeakerModel(Model.VT4888, PoweredInput.DPDA);

        public static SpeakerModel VT4887A =
            new SpeakerModel(Model.VT4887A);

        public static SpeakerModel VT4887ADP_DA =
            new SpeakerModel(Model.VT4887A, PoweredInput.DPDA);

        public static SpeakerModel VT4887 =
            new SpeakerModel(Model.VT4887);

        public static SpeakerModel VT4886 =
            new SpeakerModel(Model.VT4886);

        public static SpeakerModel VT4883 =
            new SpeakerModel(Model.VT4883);

        public static SpeakerModel VT4882 =
            new SpeakerModel(Model.VT4882);

        public static SpeakerModel VT4882DP_DA =
            new SpeakerModel(Model.VT4882, PoweredInput.DPDA);

        public static SpeakerModel VT4881A =
            new SpeakerModel(Model.VT4881A);

        public static SpeakerModel VT4881ADP_DA =
            new SpeakerModel(Model.VT4881A, PoweredInput.DPDA);

        public static SpeakerModel VT4880A =
            new SpeakerModel(Model.VT4880A);

        /// <summary>
        /// Uses Model.VT4880A with DPDA input; ToString gives "VT4880ADP-DA", which the string
        /// constructor parses back to this same pair.
        /// </summary>
        public static SpeakerModel VT4880ADP_DA =
            new SpeakerModel(Model.VT4880A, PoweredInput.DPDA);

        public static SpeakerModel VT4880 =
            new SpeakerModel(Model.VT4880);

        /// <summary>
        /// From here on, the fields are readonly and cannot be reassigned after initialization.
        /// </summary>
        public static readonly SpeakerModel VTX_V25 =
            new SpeakerModel(Model.VTX_V25);

        public static readonly SpeakerModel VTX_V25_CS =
            new SpeakerModel(Model.VTX_V25_CS);

        public static readonly SpeakerModel VTX_V25_II =
            new SpeakerModel(Model.VTX_V25_II);

        public static readonly SpeakerModel VTX_V25_II_CS =
            new SpeakerModel(Model.VTX_V25_II_CS);

        public static readonly SpeakerModel VTX_G28 =
            new SpeakerModel(Model.VTX_G28);

        public static readonly SpeakerModel VTX_S28 =
            new SpeakerModel(Model.VTX_S28);

        public static readonly SpeakerModel VRX928LA =
            new SpeakerModel(Model.VRX928LA);

        /// <summary>
        /// Prints as "VRX932LA-1", the hyphenated name the string constructor maps back to this
        /// model.
        /// </summary>
        public static readonly SpeakerModel VRX932LA_1 =
            new SpeakerModel(Model.VRX932LA_1);

        public static readonly SpeakerModel VRX915S =
            new SpeakerModel(Model.VRX915S);

        public static readonly SpeakerModel VRX918S =
            new SpeakerModel(Model.VRX918S);

        public static readonly SpeakerModel VRX915M =
            new SpeakerModel(Model.VRX915M);

        public static readonly SpeakerModel VTX_F12 =
           new SpeakerModel(Model.VTX_F12);

        public static readonly SpeakerModel VTX_F15 =
           new SpeakerModel(Model.VTX_F15);

        public static readonly SpeakerModel VTX_F18S =
            new SpeakerModel(Model.VTX_F18S);

        public static readonly SpeakerModel VTX_V20 =
            new SpeakerModel(Model.VTX_V20);

        public static readonly SpeakerModel VTX_S25 =
           new SpeakerModel(Model.VTX_S25);

        /// <summary>
        /// Prints as "VT4889-M4", which the string constructor maps back to this model.
        /// </summary>
        public static readonly SpeakerModel VT4889_M4 =
            new SpeakerModel(Model.VT4889_M4);

        /// <summary>
        /// SRX presets carry PoweredInput.SRX, which sets their family before the model switch is
        /// reached and makes IsPowered true.
        /// </summary>
        public static readonly SpeakerModel SRX812P =
            new SpeakerModel(Model.SRX812P, PoweredInput.SRX);

        public static readonly SpeakerModel SRX815P =
            new SpeakerModel(Model.SRX815P, PoweredInput.SRX);

        public static readonly SpeakerModel SRX835P =
            new SpeakerModel(Model.SRX835P, PoweredInput.SRX);

        public static readonly SpeakerModel SRX818SP =
            new SpeakerModel(Model.SRX818SP, PoweredInput.SRX);

        public static readonly SpeakerModel SRX828SP =
            new SpeakerModel(Model.SRX828SP, PoweredInput.SRX);

        public static readonly SpeakerModel VTX_M20 =
            new SpeakerModel(Model.VTX_M20);

        public static readonly SpeakerModel VTX_M22 =
            new SpeakerModel(Model.VTX_M22);

        public static readonly SpeakerModel CSX_F35_64 =
            new SpeakerModel(Model.CSX_F35_64);

        public static readonly SpeakerModel CSX_F35_95 =
            new SpeakerModel(Model.CSX_F35_95);
    }
}
