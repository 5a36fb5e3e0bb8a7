namespace TELTANEX.VALRIBEX.Storage
{
    // The values of these enums are the IDs stored in the preset database. Where the program
    // names one ID twice (the parser dialog's short names and the sending code's names), both
    // names have one value.

    /// <summary>
    /// How a preset value is handled when a preset is recalled.
    /// </summary>
    public enum ProcessingType : byte
    {
        Use,
        NotRecalled,
        DSP_Config,
    }

    /// <summary>
    /// The amplifier a stored preset is made for.
    /// </summary>
    public enum ParserAmpType : byte
    {
        ITech8K,
        ITech4x3k5,
        Presets_Amp_I_TECH_HD,
        Presets_Amp_I_TECH = ITech8K,
        Presets_Amp_I_TECH_4x3500 = ITech4x3k5,
    }

    /// <summary>
    /// The cardioid role of the speaker a preset is made for: forward, or one of the rear-firing
    /// insert variants.
    /// </summary>
    public enum ParserCardioid : byte
    {
        None,
        CX_Front,
        C1_Rear,
        C2_Rear,
        C3_Rear,
        CX_Rear,
        NotSpecified = None,
        Presets_1_CardInsFwd = CX_Front,
        Presets_2_CardInsRev = C1_Rear,
        Presets_3_CardInsRev = C2_Rear,
        Presets_4_CardInsRev = C3_Rear,
        Presets_CardioidRear = CX_Rear,
    }

    /// <summary>
    /// The frequency band a preset drives.
    /// </summary>
    public enum ParserBandpass : byte
    {
        Flat,
        Full,
        Biamp,
        SpeakerBiamp,
        Thin,
        MidHigh,
        MidLow,
        HF,
        MF,
        LF,
        SUB,
        LO,
        LMH,
        MH = MidHigh,
    }

    /// <summary>
    /// The table of preset values a speaker family's presets are kept in.
    /// </summary>
    public enum ParserValueTable : byte
    {
        Presets_DPDA,
        Presets_VTX,
        Presets_Vertec,
        Presets_VRX,
        Presets_VTX_F,
        DPDA = Presets_DPDA,
        VTX = Presets_VTX,
        Vertec = Presets_Vertec,
        VRX = Presets_VRX,
        VTX_F = Presets_VTX_F,
    }
}
