using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Interface describes a collection of wall controller assignments that share functional purpose.
    /// </summary>
    public interface IWallControllerGridInfo
    {
        /// <summary>
        /// Gets the name of the control grid.
        /// </summary>
        Enum GridName { get; }

        /// <summary>
        /// Indicates which properties are supported by the grok instance that implements this interface.
        /// </summary>
        ZoneItemProperties SupportedProperties { get; }

        /// <summary>
        /// Gets a count of the number of assignments maintained by this grid.
        /// </summary>
        UInt16 NumberOfAssignments { get; }
    }
}
