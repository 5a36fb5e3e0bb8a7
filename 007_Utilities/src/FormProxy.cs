using System.Windows.Forms;
using Foundation;

namespace Utilities
{
    /// <summary>
    /// Which variants of a device's form exist, as flags: 1 the normal form, 2 the simple one.
    /// </summary>
    public class FormsAvailable
    {
        private const int NormalFlag = 1;
        private const int SimpleFlag = 2;

        private readonly int _flags;

        public FormsAvailable(int flags)
        {
            _flags = flags;
        }

        public bool IsNormal
        {
            get { return (_flags & NormalFlag) != 0; }
        }

        public bool IsSimple
        {
            get { return (_flags & SimpleFlag) != 0; }
        }
    }

    /// <summary>
    /// A panel or device form on its way to a window host: the form, the id it is known by, the
    /// variants it comes in and the kind of window it asks for.
    /// </summary>
    public class FormProxy
    {
        public FormProxy(Form form, FormId formId, FormsAvailable formsAvailable, FormTypes formType)
        {
            Form = form;
            FormId = formId;
            FormsAvailable = formsAvailable;
            FormType = formType;
        }

        public Form Form { get; private set; }

        public FormId FormId { get; private set; }

        public FormsAvailable FormsAvailable { get; private set; }

        public FormTypes FormType { get; private set; }
    }
}
