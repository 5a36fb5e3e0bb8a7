using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Tells that the scale threshold of a drawing has changed.
    /// </summary>
    public class ScaleThresholdChangedEventArgs : EventArgs
    {
    }
}
