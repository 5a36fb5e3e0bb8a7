using Utilities;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Raised when a custom panel is added, removed or changed.
    /// </summary>
    public delegate void CustomPanelChanged(FormId formId);
}
