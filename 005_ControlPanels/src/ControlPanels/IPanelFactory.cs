using Foundation;
using Utilities;

namespace ControlPanels
{
    /// <summary>
    /// Makes the window of a panel or device from its form id: node 0 is a panel (custom, master
    /// or room by its virtual device), any other node a device.
    /// </summary>
    public interface IPanelFactory
    {
        FormProxy MakeFormProxy(FormId formId);
        FormProxy MakeFormProxy(FormId formId, FormTypes formType);
    }
}
