using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Raised when a processing object's compiler selection changes.
    /// </summary>
    public delegate void CompilerSelectionChangedEvent(object sender, EventArgs e);
}
