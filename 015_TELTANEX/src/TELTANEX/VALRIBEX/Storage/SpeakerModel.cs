/*
 * Represents one speaker type as a pair of a Model enum value and a PoweredInput enum value. Each
 * constructor derives Family and IsSub from that pair at once, so they stay fixed for the object's
 * life. Instances are built from an enum pair, from a model name string, or from the packed
 * integer that GetHashCode produces, and ToString writes the name form back. Equality, including
 * the == operator, compares only Model and PoweredInput. Family-based properties answer layout
 * questions such as sub status, series membership and how many boxes fit in a container, while
 * static helpers classify raw name strings without building an instance.
 */
using Foundation;
using Foundation.Interfaces;
using System.Collections.Generic;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
    public class SpeakerModel
    {
        /// <summary>
        /// Set once by a constructor; Model.NONE marks an empty or unrecognised name.
        /// </summary>
        public Model Model { get; private set; }

        public PoweredInput PoweredInput { get; private set; }

        public Family Family { get; private set; }

        /// <summary>
        /// Exact, case-sensitive names that IsPoweredSpeaker accepts; IsSpeaker falls back to this
        /// list when the product catalogue does not mark the name passive or generic.
        /// </summary>
        public static readonly List<string> PoweredSpeakerModels = new List<string>
        {
            "VT4880ADP-DA",
            "VT4881ADP-DA",
            "VT4882DP-DA",
            "VT4887ADP-DA",
            "VT4888DP-DA",
            "VT4889ADP-DA",
            "SRX812P",
            "SRX815P",
            "SRX835P",
            "SRX818SP",
            "SRX828SP"
        };

        public static bool IsPoweredSpeaker(string modelName)
        {
            return PoweredSpeakerModels.Contains(modelName);
        }

        /// <summary>
        /// Checks the catalogue entry first: a passive or generic product counts as a speaker, and
        /// every other case, including a missing entry, is decided by the powered list.
        /// </summary>
        public static bool IsSpeaker(string modelName)
        {
            IProductInfo product = NodeCollectionManager.Instance.Products[modelName];

            if (product != null)
            {
                if (product.DeviceInfo.IsPassive || product.IsGeneric)
                    return true;
            }

            return IsPoweredSpeaker(modelName);
        }

        /// <summary>
        /// True for any input other than NONE, so SRX models built with PoweredInput.SRX count as
        /// powered, not only DP-DA ones.
        /// </summary>
        public bool IsPowered
        {
            get { return PoweredInput != PoweredInput.NONE; }
        }

        public bool IsSub { get; private set; }
        /// <summary>
        /// Works on raw name strings, so both plain names and DP-DA names such as "VT4880ADP-DA"
        /// are listed; FindIsSub answers the same question from the parsed Model.
        /// </summary>
        public static bool IsSubModel(string model)
        {
            switch (model)
            {
                case "VT4880":
                case "VT4880A":
                case "VTX_S28":
                case "VTX_G28":
                
                case "VT4881A":
                case "VT4882":
                case "VT4883":
                case "VT4880ADP-DA":
                case "VT4881ADP-DA":
                case "VT4882DP-DA":
                case "STX818S":
                case "STX828S":
                case "VRX915S":
                case "VRX918S":
                case "VTX_F18S":
                case "VTX_S25":
                case "SRX818SP":
                case "SRX828SP":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// When the container is stacked on end, VerTec and VTX subs are reversible, and the three
        /// DP-DA subs are only when the DPDAVersion preference is 50; otherwise only VTX_S28,
        /// VTX_G28, VTX_S25, VTX_F18S and VT4883 are.
        /// </summary>
        public static bool IsReversibleSubModel(string model, CircuitableGriddedNodeCollection container)
        {
            if (container.IsStackedOnEnd)
            {
                switch (model)
                {
                    case "VT4880":
                    case "VT4880A":
                    case "VTX_S28":
                    case "VTX_G28":
                    case "VT4881A":
                    case "VT4882":
                    case "VT4883":
                    case "VTX_F18S":
                    case "VTX_S25":
                        return true;
                    case "VT4880ADP-DA":
                    case "VT4881ADP-DA":
                    case "VT4882DP-DA":
                        return ((IPMMiscPrefs)TeltaNexApplication.PMPreferences).DPDAVersion == 50;
                    default:
                        return false;
                }
            }
            else
            {
                switch (model)
                {
                    case "VTX_S28":
                    case "VTX_G28":
                    case "VTX_S25":
                    case "VTX_F18S":
                    case "VT4883":
                        return true;
                }
            }
            return false;
        }

        public static bool IsSpeakerNameCS(string speaker)
        {
            return speaker == "VTX_V25_CS"
                   || speaker == "VTX_V25_II_CS";
        }

        public bool IsDownfill
        {
            get
            {
                return Model == Model.VT4886 || Model == Model.VT4887
                        || Model == Model.VT4887A || Model == Model.VTX_V20;
            }
        }

        public bool IsTopboxDownfillCompatible
        {
            get
            {
                return Model == Model.VT4889
                       || Model == Model.VTX_V25
                       || Model == Model.VTX_V25_CS
                       || Model == Model.VTX_V25_II
                       || Model == Model.VTX_V25_II_CS
                       || Model == Model.VT4888
                       || Model == Model.VT4889_M4;
            }
        }

        /// <summary>
        /// Relies on IsSub already being set by the constructor; true for every VTX_V non-sub, such
        /// as VTX_V25.
        /// </summary>
        public bool IsXLTThrow
        {
            get
            {
                return Family == Family.VTX_V && !IsSub;
            }
        }

        public bool IsVTX_VSeries
        {
            get { return Family == Family.VTX_V; }
        }

        public bool IsVerTecSeries
        {
            get { return Family == Family.VerTec; }
        }

        public bool IsVRXSeries
        {
            get { return Family == Family.VRX; }
        }

        public bool IsVTX_FSeries
        {
            get { return Family == Family.VTX_F; }
        }

        public bool IsSRXSeries
        {
            get { return Family == Family.SRX; }
        }

        public bool IsVTX_MSeries
        {
            get { return Family == Family.VTX_M; }
        }

        public bool IsCSXSeries
        {
            get { return Family == Family.CSX; }
        }

        public bool IsDPDA
        {
            get { return Family == Family.DPDA; }
        }

        public bool IsCompressionSuspension
        {
            get { return Model == Model.VTX_V25_CS || Model == Model.VTX_V25_II_CS; }
        }

        /// <summary>
        /// Only four families are excluded, so the DPDA and NONE families count as compatible.
        /// </summary>
        public bool LACCompatible
        {
            get
            {
                switch (Family)
                {
                    case Family.VTX_F:
                    case Family.VRX:
                    case Family.SRX:
                    case Family.CSX:
                        return false;
                    default:
                        return true;
                }
            }
        }

        public bool IsMontitor
        {
            get
            {
                switch (Model)
                {
                    case Model.VRX915M:
                    case Model.VTX_M20:
                    case Model.VTX_M22:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Limited to VTX_V, VerTec and VTX_M; the exclusive-or selects non-subs when topBoxes is
        /// true and subs when it is false. For example, a VTX_S28, which is a sub, gives true only
        /// with topBoxes false.
        /// </summary>
        public bool IsSpeakerBlur(bool topBoxes)
        {
            bool tmp = IsVTX_VSeries || IsVerTecSeries || IsVTX_MSeries;
            return tmp && (topBoxes ^ IsSub);
        }

        /// <summary>
        /// Uses ==, so any instance whose Model and PoweredInput match one of these two presets
        /// qualifies, not just the preset objects themselves.
        /// </summary>
        public bool IsLinkedSubModel
        {
            get
            {
                return this == SpeakerModels.VT4882DP_DA
                    || this == SpeakerModels.VT4880ADP_DA;
            }
        }

        public bool IsBigSub
        {
            get
            {
                return Model == Model.VTX_G28
                    || Model == Model.VTX_S28
                    || Model == Model.VT4880A
                    || Model == Model.VT4880;
            }
        }

        public int SurfaceScale
        {
            get { return 1; }
        }

        /// <summary>
        /// Family must be found after Model and PoweredInput are set, because FindFamily reads
        /// both.
        /// </summary>
        public SpeakerModel(Model model)
        {
            Model = model;
            PoweredInput = PoweredInput.NONE;
            Family = FindFamily();
            IsSub = FindIsSub();
        }

        public SpeakerModel(Model model, PoweredInput input)
        {
            Model = model;
            PoweredInput = input;
            Family = FindFamily();
            IsSub = FindIsSub();
        }

        /// <summary>
        /// Accepts the names ToString writes plus legacy forms; null or empty returns early with
        /// Model NONE and leaves PoweredInput, Family and IsSub at their default values.
        /// </summary>
        public SpeakerModel(string model)
        {
            if (string.IsNullOrEmpty(model))
            {
                Model = Model.NONE;
                return;
            }

            // Adds the missing prefix, so "4882" becomes "VT4882" before enum parsing.
            if (!model.StartsWith("VT") && model.StartsWith("48"))
            {
                model = "VT" + model;
            }

            // Older NET files do not contain the speaker model
            // VT4889-1 is a special case since it is not stored
            // in the old NET files as VT4889ADP-DA. Instead we need
            // to show it in the preferences as VT4889-1
            if (model == "VT4889-1")
            {
                // On this path and the next two, PoweredInput is not assigned, so it keeps its
                // default value.
                Model = Model.VT4889;
            }
            else if (model == "VT4889-M4")
            {
                Model = Model.VT4889_M4;
            }

            else if (model == "VRX932LA-1")
            {
                Model = Model.VRX932LA_1;
            }
            else
            {
                if (model.StartsWith("VT4889ADP"))
                {
                    Model = Model.VT4889;

                    // The first ten characters are "VT4889ADP-", so "VT4889ADP-DA" leaves "DA",
                    // which ParsePoweredInput maps to DPDA.
                    var input = model.Substring(10);

                    PoweredInput = ParsePoweredInput(input);
                }

                else
                {
                    PoweredInput = PoweredInput.NONE;

                    var tmp = model;

                    // A "DP" inside a VT name splits it: for "VT4880ADP-DA" the index is 7, the
                    // power text after the dash is "DA", and the model part is "VT4880A". Names
                    // without "DP", such as "SRX812P", keep PoweredInput NONE and are parsed
                    // whole.
                    var ind = model.IndexOf("DP");
                    if (ind != -1 && model.StartsWith("VT"))
                    {
                        var powerString = model.Substring(ind + 3);
                        PoweredInput = ParsePoweredInput(powerString);

                        tmp = model.Substring(0, ind);
                    }

                    // IsDefined matches exact, case-sensitive enum names only, so an unknown name
                    // yields Model.NONE instead of an exception from Parse.
                    if (System.Enum.IsDefined(typeof (Model), tmp))
                    {
                        Model = (Model) System.Enum.Parse(typeof (Model), tmp);
                    }
                    else
                    {
                        Model = Model.NONE;
                    }
                }
            }

            // Family and IsSub are derived only for a known model; for NONE they keep their
            // default values.
            if (Model != Model.NONE)
            {
                Family = FindFamily();
                IsSub = FindIsSub();
            }
        }

        /// <summary>
        /// Reverses GetHashCode: the low eight bits become PoweredInput, and the rest, shifted as
        /// unsigned, become Model.
        /// </summary>
        public SpeakerModel(int hash)
        {
            PoweredInput = (PoweredInput) (hash & 0xFF);
            Model = (Model) ((uint)hash >> 8);
            Family = FindFamily();
            IsSub = FindIsSub();
        }

        /// <summary>
        /// A DPDA or SRX powered input decides the family before the model does, so VT4882 with
        /// DPDA input belongs to Family.DPDA and IsVerTecSeries is false for it. A model missing
        /// from the switch raises an assertion and falls back to Family.NONE.
        /// </summary>
        private Family FindFamily()
        {
            #region Organizes speakers by type
            if (PoweredInput == PoweredInput.DPDA)
                return Family.DPDA;

            if (PoweredInput == PoweredInput.SRX)
                return Family.SRX;

            switch (Model)
            {
                case Model.VTX_V25:
                case Model.VTX_V25_CS:
                case Model.VTX_V25_II:
                case Model.VTX_V25_II_CS:
                case Model.VTX_V20:

                case Model.VTX_G28:
                case Model.VTX_S28:
                case Model.VTX_S25:
                    return Family.VTX_V;

                case Model.VTX_F12:
                case Model.VTX_F15:
                case Model.VTX_F18S:
                    return Family.VTX_F;

                case Model.VT4886:
                case Model.VT4887:
                case Model.VT4887A:
                case Model.VT4888:
                case Model.VT4889:
                case Model.VT4889_M4:
                
                case Model.VT4883:
                case Model.VT4882:
                case Model.VT4881A:
                case Model.VT4880:
                case Model.VT4880A:
                    return Family.VerTec;

                case Model.VRX928LA:
                case Model.VRX932LA_1:
                case Model.VRX915S:
                case Model.VRX918S:
                case Model.VRX915M:
                    return Family.VRX;

                case Model.VTX_M20:
                case Model.VTX_M22:
                    return Family.VTX_M;

                case Model.CSX_F35_64:
                case Model.CSX_F35_95:
                    return Family.CSX;

                case Model.SRX812P:
                case Model.SRX815P:
                case Model.SRX835P:
                case Model.SRX818SP:
                case Model.SRX828SP:
                    return Family.SRX;

                case Model.NONE:
                    return Family.NONE;

                default:
                    TelnetLog.Assert(false, "Can't find Speaker Family");
                    return Family.NONE;
            }
            #endregion
        }

        /// <summary>
        /// Depends only on Model, so a DP-DA variant of a sub such as VT4880A is still a sub.
        /// </summary>
        private bool FindIsSub()
        {
            switch (Model)
            {
                case Model.VT4883:
                case Model.VT4882:
                case Model.VT4881A:
                case Model.VT4880:
                case Model.VT4880A:
                case Model.VTX_G28:
                case Model.VTX_S28:
                case Model.VTX_S25:
                case Model.VTX_F18S:
                    
                case Model.VRX915S:
                case Model.VRX918S:
                
                case Model.SRX818SP:
                case Model.SRX828SP:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// "DA" is the suffix used in DP-DA names; any other text must be a PoweredInput name that
        /// Enum.TryParse accepts, otherwise NONE is returned.
        /// </summary>
        public static PoweredInput ParsePoweredInput(string powerString)
        {
            if (powerString == "DA")
                return PoweredInput.DPDA;

            var powered = PoweredInput.NONE;
            if (System.Enum.TryParse(powerString, out powered))
                return powered;

            return PoweredInput.NONE;
        }

        /// <summary>
        /// Packs Model above the low eight bits and PoweredInput into them. For example, Model
        /// value 3 with input value 1 gives (3 &lt;&lt; 8) | 1 = 769, and SpeakerModel(769)
        /// rebuilds the same pair. The round trip holds while PoweredInput values stay below 256.
        /// </summary>
        public override int GetHashCode()
        {
            return ((int)Model << 8) | (int)PoweredInput;
        }

        #region Equality Members

        /// <summary>
        ///  Returns true if speaker model and powered input are
        ///  both equal.
        /// </summary>
        /// <param name="obj">Object to compare</param>
        /// <returns>true if speaker models are equal</returns>
        public override bool Equals(object obj)
        {
            SpeakerModel goal = obj as SpeakerModel;
            return goal != null && goal == this;
        }

        public bool Equals(SpeakerModel other)
        {
            return other == this;
        }
        #endregion

        /// <summary>
        /// Writes the forms the string constructor reads back: DPDA models gain a "DP-DA" suffix,
        /// as VT4882 becomes "VT4882DP-DA", and VT4889 gets its own "ADP-DA" form. Two enum names
        /// with underscores print with hyphens, and other models, including SRX ones, print their
        /// plain enum name with no input suffix.
        /// </summary>
        public override string ToString()
        {
            if (this.Model == VALRIBEX.Storage.Model.VT4889 && this.PoweredInput == VALRIBEX.Storage.PoweredInput.DPDA)
                return "VT4889ADP-DA";

            if (this.PoweredInput == VALRIBEX.Storage.PoweredInput.DPDA)
                return string.Format("{0}DP-DA", this.Model);

            string ret;

            switch (this.Model)
            {
                case Model.VRX932LA_1:
                    ret = "VRX932LA-1";
                    break;
                case Model.VT4889_M4:
                    ret = "VT4889-M4";
                    break;
                default:
                    ret = this.Model.ToString();
                    break;
            }

            return ret;
        }

        public static bool operator ==(SpeakerModel a, SpeakerModel b)
        {
            // Catches two nulls or the same object before the null check below.
            if (ReferenceEquals(a, b))
                return true;

            if ((object)a == null || (object)b == null)
                return false;

            // Family and IsSub are not compared, because the constructors derive them from these
            // two fields.
            return a.Model == b.Model && a.PoweredInput == b.PoweredInput;
        }

        public static bool operator !=(SpeakerModel a, SpeakerModel b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Top holds at most 8 VTX_G28, 4 of VRX, VTX_F, SRX or CSX, and 6 of anything else,
        /// including DPDA-family models. Grid allows 6 VRX, 1 VTX_F full-range box but no VTX_F
        /// sub, 2 SRX, no CSX, and 24 otherwise; any other container allows 24.
        /// </summary>
        public int MaxSpeakers(SpeakerContainers container)
        {
            switch (container)
            {
                case SpeakerContainers.Top:
                    {
                        if(this.Model == Model.VTX_G28)
                            return 8;
                        if (IsVRXSeries)
                            return 4;
                        if (IsVTX_FSeries)
                            return 4;
                        if (IsSRXSeries)
                            return 4;
                        if (IsCSXSeries)
                            return 4;
                        return 6;
                    }
                case SpeakerContainers.Grid:
                    {
                        if (IsVRXSeries)
                            return 6;
                        if (IsVTX_FSeries)
                            return IsSub ? 0 : 1;
                        if (this.Model == Model.VTX_V20)
                            return 24;
                        if (this.Model == Model.VTX_S25)
                            return 24;
                        if (IsSRXSeries)
                            return 2;
                        if (IsCSXSeries)
                            return 0;
                        return 24;
                    }
                default:
                    return 24;
            }
        }
    }
}
