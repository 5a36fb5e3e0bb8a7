/*
 * Holds the currently active document window's view model and raises a Caliburn change
 * notification for ActiveDocument when it is replaced.
 */
using Caliburn.Micro;
using Foundation.Interfaces;

namespace PMShell
{
    public class PMActiveDocumentTracker : PropertyChangedBase, IActiveDocumentTracker
    {
        private IWindowViewModel _activeDocument;
        public PMActiveDocumentTracker()
        {

        }
        public IWindowViewModel ActiveDocument
        {
            get { return _activeDocument; }
            set
            {
                // While nothing is tracked, any value, even null, is stored and announced;
                // otherwise only a value that Equals rejects is.
                if (_activeDocument == null || !_activeDocument.Equals(value))
                {
                    _activeDocument = value;
                    NotifyOfPropertyChange(() => ActiveDocument);
                }
            }
        }
    }
}
