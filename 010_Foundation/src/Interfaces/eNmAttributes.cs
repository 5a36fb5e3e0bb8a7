/*
 * Numbers node attributes as byte-sized identifiers that run from 0 to 37 without gaps.
 */
namespace Foundation.Interfaces
{
    /// <summary>
    /// Every value is explicit, so reordering the members keeps each number, and a new member needs
    /// the next free value, 38.
    /// </summary>
    public enum eNmAttributes : byte
    {
        ClassName = 0,
        Name = 1,
        Flags = 2,
        SerialNumber = 3,
        SoftwareVersion = 4,
        DeveloperAccessRights = 5,
        HopCount = 6,
        VenueTableSize = 7,
        UserNameA = 8,
        UserNameB = 9,
        UserNameC = 10,
        UserNameD = 11,
        UserPasswordA = 12,
        UserPasswordB = 13,
        UserPasswordC = 14,
        UserPasswordD = 15,
        AddressMode = 16,
        AdminPassword = 17,
        DevFuncPermsA = 18,
        DevFuncPermsB = 19,
        DevFuncPermsC = 20,
        DevFuncPermsD = 21,
        ConfigState = 22,
        DeviceState = 23,
        VenueData = 24,
        ContainerId = 25,
        ContainerPosition = 26,
        ContainerType = 27,
        ContainerGUID = 28,
        AoNmZones = 29,
        AoNmVerMajor = 30,
        AoNmVerMinor = 31,
        AoNmVerBuild = 32,
        AoNmRACMODE = 33,
        /// <summary>
        /// The IQV22NODE_ members continue the same sequence at 34 to 37 instead of starting a
        /// separate range.
        /// </summary>
        IQV22NODE_NAME = 34,
        IQV22NODE_PRODUCT_SERIAL_NUMBER = 35,
        IQV22NODE_CONTAINER_ID = 36,
        IQV22NODE_APP_VERSION = 37,
    }
}
