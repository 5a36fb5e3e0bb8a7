using System.ComponentModel;

namespace PMComponents
{
    public enum BoxOrientation
    {
        Front = 0,
        Rear = 1,
    }

    public enum BoxPolarity
    {
        Positive = 0,
        Negative = 1,
    }

    /// <summary>
    /// The Description text gives the display label, and each value is one less than the number of
    /// ways.
    /// </summary>
    public enum GenericSpeakerTypes
    {
        [Description("Passive (1-Way)")]
        OneWay = 0,
        [Description("Bi-Amp (2-Way)")]
        TwoWay = 1,
        [Description("Tri-Amp (3-Way)")]
        ThreeWay = 2,
        [Description("Quad-Amp (4-Way)")]
        FourWay = 3,
    }

    public enum MeterAttributes
    {
        Peak = 0,
        RMS = 1,
        GainReduction = 2,
        DevicesMeterAttribute = 3,
        Normal = Peak,
    }

    public enum MeterTypes
    {
        Output = 0,
        Input = 1,
        OutputMeterType = Output,
        InputMeterType = Input,
    }

    /// <summary>
    /// Mixed means a selection holds both muted and unmuted items.
    /// </summary>
    public enum MuteStates
    {
        UnMuted = 0,
        Unmuted = UnMuted,
        Muted = 1,
        Mixed = 2,
    }

    public enum RackBuilderMode
    {
        Devices = 0,
        Models = 1,
        Bandpasses = 2,
    }

    public enum SpeakerBuilderMode
    {
        Type = 0,
        Presets = 1,
        Bandpasses = 2,
    }

    public enum SpeakerOrientation
    {
        Normal,
        Rotated,
    }

    /// <summary>
    /// Column of each field in a preset CSV row. The parser's error message counts the same
    /// fields from 1 (colCounter).
    /// </summary>
    public enum ControlTypes
    {
        SPEAKER,
        SUB,
        THROW,
        CROSSOVER,
        CARDIOID,
        BANDPASS,
        PRESETNUM,
        PRODUCTNAME,
        EQ_FILE
    }

    /// <summary>
    /// Slots of a channel's row in PMAmplifierSVTableBasic.GetFilterTypeParams that the preset
    /// cleanup resets by name.
    /// </summary>
    public enum FilterSlope
    {
        lpf = 0,
        hpf = 2,
        frequency = 4
    }

    /// <summary>
    /// Values the preset cleanup writes to an amplifier's limiter status variables.
    /// </summary>
    public enum InitAmpValues : ushort
    {
        OFF = 0
    }
}
