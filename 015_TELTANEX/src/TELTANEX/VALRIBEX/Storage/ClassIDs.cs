namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// HiQnet class ids the storage layer names. The code gives no number for the IP address
    /// object of the wireless access point nor for the two VRack amplifier classes: they take
    /// numbers no product uses.
    /// </summary>
    public enum ClassIDs : ushort
    {
        IP_Address_UNO_WAP = 0xFFFE,
        VRackX = 0xFFFC,
        VRack8 = 0xFFFD,
    }
}
