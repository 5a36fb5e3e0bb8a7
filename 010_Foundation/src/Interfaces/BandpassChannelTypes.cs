/*
 * Bandpass types are numbered from 0 in declared order. Five members carry a Description with a
 * display label, which General.GetEnumAttribute<DescriptionAttribute> returns; for every other
 * member that call returns null.
 */
using System.ComponentModel;

namespace Foundation.Interfaces
{
    /// <summary>
    /// A bandpass's type. The speakers' band labels (BandpassFactory: "L1 + L2", "2W MH", ...) are
    /// the descriptions of the members whose names the racks' labels use.
    /// </summary>
    public enum BandpassChannelTypes
    {
        VRack2Cardioid,
        Full,
        OmniSubwoofer,
        TripleOmniSubwoofers,
        Subwoofer,
        TripleSubwoofers,
        FullRange,
        MakeupFilterMa12,
        FrloSubAll,
        SubWooferBp6,
        SubWooferBp7,
        SubWooferBp8,
        Flat,
        BiampDownStack,
        BiampSub,
        BiampUpstack,
        Dual4Sub,
        Dual8Sub,
        Dual10Sub,
        Biamp7Sub,
        Thin,
        MidHigh,
        MidLow,
        Unspecified,
        Undefined,
        Amplifier,
        CrossoverLow,
        CrossoverHigh,
        Limiter,
        HiPassFilter,
        LoPassFilter,
        DelayAmplifier,
        DelayLimiter,
        GainControl,
        Mute,
        PolarityInvert,
        Eq,
        Delay,
        Fill,
        Low,
        Tweeter,
        Frontfill,
        Passive,
        Mid,
        High,
        LeftHPF,
        LeftLPF,
        L,
        M,
        H,
        L1,
        L2,
        /// <summary>
        /// The attribute holds the text shown while the member name stays the identifier, so
        /// renaming a member leaves its label unchanged, and the reverse.
        /// </summary>
        [Description("L1 + L2")]
        L1L2,
        [Description("2W L")]
        TwoWayL,
        [Description("2W MH")]
        TwoWayMH,
        [Description("L M H")]
        LMH,
        S1,
        S2,
        [Description("S1 + S2")]
        S1S2,
        SUB,
    }
}
