/*
 * Dialog model for choosing a link group. It copies the given folders into an observable list for
 * binding, remembers the chosen folder, and records whether the dialog ended through OK. The
 * caller reads IsCancelled and SelectedFolder after the window closes.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using Foundation.Interfaces;

namespace Explorer.ViewModels
{
    public class MoveLinkDialogViewModel : Screen
    {
        private bool _isCancelled;
        private ITreeViewItem _selectedFolder;

        public MoveLinkDialogViewModel(List<ITreeViewItem> linkFolders)
        {
            // Starts as cancelled, so closing the window any way other than OK reports a cancel.
            _isCancelled = true;
            DisplayName = "Select Link Group";
            // The list is copied, so later changes to the caller's list do not reach the bound
            // collection.
            LinkFolders = new System.Collections.ObjectModel.ObservableCollection<ITreeViewItem>(linkFolders);
        }

        public bool IsCancelled
        {
            get { return _isCancelled; }
        }

        public void OKButtonClicked()
        {
            _isCancelled = false;
            // The flag is set before TryClose, so a caller reading IsCancelled after the close
            // sees false.
            TryClose();
        }

        public void CancelButtonClicked()
        {
            _isCancelled = true;
            TryClose();
        }

        public System.Collections.ObjectModel.ObservableCollection<ITreeViewItem> LinkFolders
        { get; set; }

        public ITreeViewItem SelectedFolder
        {
            get
            {
                return _selectedFolder;
            }
            set
            {
                // Null assignments are ignored, so clearing the selection keeps the last chosen
                // folder.
                if (value != null)
		        {
			        _selectedFolder = value;
		        }
            }
        }

        /// <summary>
        /// Window settings for the dialog manager: the dialog is not resizable and uses an icon
        /// loaded from the program assembly's resources.
        /// </summary>
        public static Dictionary<string, object> DialogOptions()
        {
            Dictionary<string, object> settings = new Dictionary<string, object>();
            settings.Add("ResizeMode", System.Windows.ResizeMode.NoResize);
			string path = string.Format("pack://application:,,,/{0};component/Resources/LargeIcons/Options 32.png", "PMShell");
            System.Windows.Media.Imaging.BitmapImage windowIcon = new System.Windows.Media.Imaging.BitmapImage(
									new System.Uri(path, System.UriKind.RelativeOrAbsolute));
			settings.Add("Icon", windowIcon);

			return settings;
        }
    }
}
