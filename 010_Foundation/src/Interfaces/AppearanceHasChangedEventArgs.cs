using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Tells that the appearance of a drawing has changed.
    /// </summary>
    public class AppearanceHasChangedEventArgs : EventArgs
    {
    }
}
