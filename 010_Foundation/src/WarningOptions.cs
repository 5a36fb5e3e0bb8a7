/*
 * Combinable flags: each member but None is a distinct power of two from 0x1 to 0x80000, so any
 * set of them ORs into one value.
 */
using System;

namespace Foundation
{
    [Flags]
    public enum WarningOptions
    {
        /// <summary>
        /// HasFlag(None) is true for every value, so test for None by equality.
        /// </summary>
        None = 0,
        ShowNoPriority = 0x1,
        ShowHighPriority = 0x2,
        ShowMediumPriority = 0x4,
        ShowLowPriority = 0x8,
        ShowErrors = 0x10,
        ShowWarnings = 0x20,
        ShowInformation = 0x40,
        ShowServiceCategory = 0x80,
        ShowCommonCategory = 0x100,
        ShowUserCategory = 0x200,
        ErrorLevel = 0x400,
        WarningLevel = 0x800,
        InformationLevel = 0x1000,
        ApplicationCategory = 0x2000,
        DeviceCategory = 0x4000,
        ProtocolCategory = 0x8000,
        HighPriority = 0x10000,
        MediumPriority = 0x20000,
        LowPriority = 0x40000,
        NoPriority = 0x80000,
    }
}
