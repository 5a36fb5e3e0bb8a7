namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// HiQnet class ids the storage layer names. The code gives no number for the IP address
    /// object of the wireless access point: it takes a number no product uses.
    /// </summary>
    public enum ClassIDs : ushort
    {
        IP_Address_UNO_WAP = 0xFFFE,
    }
}
