namespace Foundation
{
    /// <summary>
    /// Device class IDs. The BLU-link and VLite numbers are the ones RALRAREXNodeIDHelpers checks
    /// as raw values. The code names no number for the Contrio servers and wall controllers: they
    /// take free numbers above the others.
    /// </summary>
    public enum RALRAREXNodeClassID : ushort
    {
        BLULink24 = 0x05,
        BLULink2404 = 0x0A,
        BLULinkEnhanced = 0x0B,
        BLULink824Dante = 0x7C,
        BLULink4812 = 0x7D,
        BLULink824 = 0x7E,
        BLULink2x824 = 0x7F,
        VliteFour = 0x12D,
        VliteTwo = 0x12E,
        VliteOne = 0x12F,
        BluLink824AVB = 0x131,
        BluLink4800AVB = 0x132,
        BluLink824AVBEnhanced = 0x135,
        BluLink4800AVBEnhanced = 0x136,
        VliteEight = 0x137,
        VliteDante = 0x138,
        BLU800AVB = 0x13F,
        Contrio15 = 0x140,
        Contrio30 = 0x141,
        WALL_CTRL_1BUTTON = 0x142,
        WALL_CTRL_3BUTTON = 0x143,
        WALL_CTRL_4BUTTON = 0x144,
        VAF_CTRL = 0x145,
    }
}
