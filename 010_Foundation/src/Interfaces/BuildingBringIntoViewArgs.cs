using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Raised when the building canvas asks its view to bring an item into view.
    /// </summary>
    public delegate void BuildingBringIntoViewArgs(object sender, EventArgs e);
}
