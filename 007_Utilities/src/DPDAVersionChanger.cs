using System;

namespace Utilities
{
    /// <summary>
    /// The handlers that redraw when the data model (DPDA) version preference changes; the options
    /// page calls them after changing it.
    /// </summary>
    public static class DPDAVersionChanger
    {
        public static Action VersionChangeEvent;
    }
}
