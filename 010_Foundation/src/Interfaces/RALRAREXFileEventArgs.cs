using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Tells that a request to put files on a device has completed.
    /// </summary>
    public class RALRAREXFileEventArgs : EventArgs
    {
    }
}
