using Caliburn.Micro;
using System.Windows.Forms;
using Utilities;
using System.Drawing;

namespace Foundation.Interfaces
{
    /// <summary>
    /// A dockable window pane that can float or dock, and exposes its hosting form and content.
    /// </summary>
    public interface IFormPane
    {
        void Close();
        void ActivateIFormPane();
        void FloatFormPane();
        void DockFormPane();
        bool IsFloating { get; }

        /// <summary>
        /// Content may be null on recyclable panes after their contents have been cleared.
        /// </summary>
        object Content { get; }
        Form Form { get; }
        object Header { get; }
        Size Size { get; }
        Point Location { get; set; }
        /// <summary>
        /// FormId and FormType identify the pane without touching Content, so visitors can use
        /// them.
        /// </summary>
        FormId FormId { get; }
        FormTypes FormType { get; }
        bool Visible { get; set; }
        /// <summary>
        /// Represents the ability of a Form Pane to be disposed of, and then recreated
        /// in the exact same state that it was in originally. If this is the case (for instance,
        /// The bundle manager would probably be disposable, whereas the critical event messages
        /// window would not be) then the Form Manager can call TeltaNexForm.ClearFormContents(),
        /// which will simply clear the content and move on.
        /// </summary>
        bool IsRecycable { get; }
    }
}
