using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Tells that the mapping of room groups to partition objects has changed.
    /// </summary>
    public class MappingChangedEventArgs : EventArgs
    {
    }
}
