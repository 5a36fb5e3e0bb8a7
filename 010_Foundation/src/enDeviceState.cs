/*
 * Combinable device state bits: None is zero and each other member is a distinct power of two from
 * 0x1 to 0x10000, so states OR together.
 */
using System;

namespace Foundation
{
    [Flags]
    public enum enDeviceState
    {
        None = 0,
        enLocateOn = 0x1,
        Locate = 0x2,
        DeviceFAIObjectNegativeCounterOffset = 0x4,
        DeviceStateTimedOutBit = 0x8,
        DeviceDirtyBit = 0x10,
        ComponentFailureFlashing = 0x20,
        Fault = 0x40,
        Warning = 0x80,
        REGULAR = 0x100,
        USED = 0x200,
        BROOT = 0x400,
        BFLSH = 0x800,
        StandAlone = 0x1000,
        DeviceStateUnknown = 0x2000,
        AudioClientError = 0x4000,
        ctAudioClientError = 0x8000,
        leDeviceOffline = 0x10000,
    }
}
