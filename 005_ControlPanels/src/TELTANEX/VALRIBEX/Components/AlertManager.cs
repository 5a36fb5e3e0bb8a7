using System.Collections.Generic;

namespace TELTANEX.VALRIBEX.Components
{
    /// <summary>
    /// The open panels that report attach alerts; a panel leaves when it closes.
    /// </summary>
    public static class AlertManager
    {
        private static readonly HashSet<object> Panels = new HashSet<object>();

        public static void Remove(object panel)
        {
            lock (Panels)
                Panels.Remove(panel);
        }
    }
}
