using System.Drawing;
using System.Windows.Forms;
using Utilities;

namespace Foundation.Interfaces.Panels
{
    /// <summary>
    /// The saved state of an open panel window, used to host it again when a venue loads.
    /// </summary>
    public class FormState
    {
        public FormState(FormId formId, FormTypes formType)
        {
            FormId = formId;
            FormType = formType;
        }

        public FormId FormId { get; private set; }
        public FormTypes FormType { get; private set; }
        public bool LoadInDesigner { get; set; }
        public FormWindowState WindowState { get; set; }
        public Point Location { get; set; }
        public bool IsFloating { get; set; }
        public bool IsRecyclePoint { get; set; }
    }
}
