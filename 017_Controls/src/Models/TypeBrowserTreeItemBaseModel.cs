using System.Collections.Generic;
using System.Diagnostics;
using Foundation.Interfaces;
using Foundation.Interfaces.Controls;

namespace Controls.Models
{
    /// <summary>
    /// Base class for all tree item models contained in the tree control.
    /// </summary>
    [DebuggerStepThrough]
    public abstract class TypeBrowserTreeItemBaseModel : Caliburn.Micro.PropertyChangedBase, ITypeBrowserTreeItem
    {
        /// <summary>
        /// Depth in the tree; drive roots stay at zero and each nested folder is its parent's level
        /// plus one.
        /// </summary>
        private int _level;
        private bool _isExpanded;
        private bool _progressBarVisible;
        private bool _filenotPresent;
        private bool _showRefreshButton;
        private bool _isSelected;
        /// <summary>
        /// Set by derived nodes; exposed read-only through FullPath.
        /// </summary>
        protected string _filePath;

        /// <inheritdoc />
        public abstract ICollection<ITypeBrowserTreeItem> Children { get; }

        /// <inheritdoc />
        public abstract void Dispose();

        /// <inheritdoc />
        public abstract void CreateChildren();

        /// <inheritdoc />
        public abstract void RemoveChildren();

        /// <inheritdoc />
        public abstract void UpdateFilePresenceStatus();

        /// <inheritdoc />
        public abstract void AddFilesToList(IList<object> fileList);

        /// <inheritdoc />
        public virtual bool IsDirectory
        {
            get { return false; }
        }

        /// <inheritdoc />
        public virtual bool IsDrive
        {
            get { return false; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show the progress bar or not.
        /// </summary>
        public bool ShowProgressBar
        {
            // Setter is protected so only the node itself toggles the progress bar while it loads.
            get { return _progressBarVisible; }
            protected set
            {
                _progressBarVisible = value;
                NotifyOfPropertyChange(() => ShowProgressBar);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the refresh button should be displayed or not.
        /// </summary>
        public bool ShowRefreshButton
        {
            get { return _showRefreshButton; }
            set
            {
                _showRefreshButton = value;
                NotifyOfPropertyChange(() => ShowRefreshButton);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the file in the list node does not physically exists.
        /// </summary>
        public bool FileNotPresent
        {
            // True when the file or folder behind the node no longer exists on disk; drag-and-drop
            // skips such entries.
            get { return _filenotPresent; }
            set
            {
                _filenotPresent = value;
                NotifyOfPropertyChange(() => FileNotPresent);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the node is selected or not.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                NotifyOfPropertyChange(() => IsSelected);
            }
        }

        /// <inheritdoc />
        public virtual string Name
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Gets the full path of the node.
        /// </summary>
        public string FullPath
        {
            get { return _filePath; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the node is expanded or not.
        /// </summary>
        public virtual bool IsExpanded
        {
            // Changes are only announced when the value actually differs, so repeated sets do not
            // re-trigger listeners.
            get { return _isExpanded; }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    NotifyOfPropertyChange(() => IsExpanded);
                }
            }
        }

        /// <inheritdoc />
        public virtual bool IsCDRom
        {
            get { return false; }
        }

        /// <inheritdoc />
        public int Level
        {
            // Plain field with no change notification; set once when the node is placed under its
            // parent.
            get { return _level; }
            set { _level = value; }
        }
    }
}
