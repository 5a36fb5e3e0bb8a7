namespace Foundation.Interfaces.VELROVEL
{
    /// <summary>
    /// What a hub state variable holds; the slot state variables (from ID 4 on) hold the devices
    /// in the hub's slots.
    /// </summary>
    public enum UnitValue : byte
    {
        None,
        SoftwareVersion,
        SlotIndex,
    }
}
