/*
 * Root nodes of the explorer tree, all keyed by venue element keys made through a shared, lazily
 * resolved key factory. The base root counts as filtered when any child is, or when the filter is
 * anything but None, and its name shows the device count. The application root needs the documents
 * flag as well, has a fixed name, a lazily built icon and expand/collapse menu items. The
 * combinable-rooms root rules itself out by filter flag, mode and active device before deferring
 * to the base check.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Foundation;
using Caliburn.Micro;
using Utilities;
using Foundation.Interfaces;

namespace Explorer.ViewModels
{
    public class RootExplorerItem : ExplorerItemViewModel<IVenueElementKey, IRootExplorerItemModel>, IRootExplorerItem
    {
        /// <summary>
        /// Static, so every root shares one factory, fetched from the IoC container on first
        /// access.
        /// </summary>
        private static IVenueElementKeyFactory _iocKeyFactoryBackingField;
        protected static IVenueElementKeyFactory KeyFactory
        {
            get
            {
                if (_iocKeyFactoryBackingField == null)
                    _iocKeyFactoryBackingField = IoC.Get<IVenueElementKeyFactory>();
                return _iocKeyFactoryBackingField;
            }
        }

        public RootExplorerItem()
            : base(new Models.RootExplorerItemModel(), null)
        {
            // Do Nothing.
        }

        public override bool IsFiltered(ExplorerFilter filter)
        {
            // A filtered child makes the root filtered even when the filter is None; with no
            // children the result is false for None and true for any other filter.
            foreach (ITreeViewItem child in Children)
            {
                if (child.IsFiltered(filter))
                    return true;
            }

            return filter != ExplorerFilter.None;
        }

        protected override IVenueElementKey CreateUniqueId()
        {
            return KeyFactory.MakeNewKey(VenueElementKeyType.RootDesignation);
        }

        [Browsable(false)]
        public long ItemCount
        {
            get { return _model.ItemCount; }
            // The name is built from the count, so the setter notifies DisplayName; a count of 12
            // shows "(12 devices)".
            set { _model.ItemCount = value; NotifyOfPropertyChange(() => DisplayName); }
        }

        public override string DisplayName
        {
            get
            {
                return String.Format("({0} devices)", ItemCount);
            }
            set
            {
                // Do nothing.
            }
        }
    }

    public class AppNodeRootExplorerItem : RootExplorerItem
    {
        protected System.Windows.Media.Brush _rootImage = null;

        public AppNodeRootExplorerItem()
        {
            // Gives this root its own root-designation key and starts it collapsed.
            _id = KeyFactory.MakeNewKey(VenueElementKeyType.RootDesignation);
            _isExpanded = false;
        }

        public override bool IsFiltered(ExplorerFilter filter)
        {
            // Both conditions must hold: the filter has the documents flag, and the base check is
            // true.
            return filter.HasFlag(ExplorerFilter.Documents) && base.IsFiltered(filter);
        }

        public override bool AreChildrenSorted
        {
            get { return true; }
        }

        public override bool HasContextMenu
        {
            get { return true; }
        }

        public override string DisplayName 
        {
            get { return "Application"; }
            set { }
        }

        public override System.Windows.Media.Brush IconBrush 
        {
            get 
            {
                // The brush is built on first access and reused for later calls on this instance.
                if (_rootImage == null)
                {
                    String path = String.Format("pack://application:,,,/PMShell;component/Resources/{0}", "Soundweb London.png");
                    System.Windows.Media.Imaging.BitmapImage imageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(path, UriKind.Absolute));
                    _rootImage = new System.Windows.Media.ImageBrush(imageSource);

                    return _rootImage;
                }
                else
                    return _rootImage;
            }
        }

        protected override void CreateContextMenuItems(BindableCollection<MenuItemViewModel> ContextMenuItems)
        {
            // Expands the whole subtree; both commands are always enabled.
            ContextMenuItems.Add(new MenuItemViewModel("Expand All")
            {
                Command = new RelayCommand(o =>
                {
                    ExpandAll(true);
                },
                            O => true)
            });

            ContextMenuItems.Add(new MenuItemViewModel("Collapse All")
            {
                Command = new RelayCommand(o =>
                {
                    CollapseChildren();
                },
                             O => true)
            });
        }

        [Browsable(false)]
        public bool CanDoubleClickNonSelectable
        {
            get { return false; }
        }
    }

    public class CombinableGroupRootExplorerItem : RootExplorerItem
    {
        private IStateMachine _stateMachine;
        private IActiveDocumentTracker _activeDocumentTracker;

        public CombinableGroupRootExplorerItem(IStateMachine stateMachine, IActiveDocumentTracker activeDocumentTracker, IProcessingObjectFactory poFactory)
        {
            _stateMachine = stateMachine;
            _activeDocumentTracker = activeDocumentTracker;
            _isExpanded = true;
            _poFactory = poFactory;
        }

        public override bool IsFiltered(ExplorerFilter filter)
        {
            // Checked in order: no combinable-rooms flag, an unsupported device in that run mode,
            // or auxiliary-display mode each give false before the base check runs.
            if (!filter.HasFlag(ExplorerFilter.CombinableRooms))
                return false;

            else if (_stateMachine.IsInMode(RunMode.SoundwebLondon) && !IsValidDevice())
                return false;

            else if (_stateMachine.IsInMode(AudioConfiguration.AuxiliaryDisplay))
                return false;

            else
                return base.IsFiltered(filter);
        }

        private IProcessingObjectFactory _poFactory;
        private IProcessingObjectType _roomCombinePoType;

        protected IProcessingObjectType RoomCombinePoType
        {
            get
            {
                // Looked up on first use; Single throws unless exactly one defined type has this
                // ID.
                if (_roomCombinePoType == null)
                    _roomCombinePoType = _poFactory.AllDefinedProcessingObjectTypes.Single(type => type.ID == 327u);

                return _roomCombinePoType;
            }
        }

        private bool IsValidDevice()
        {
            // False when the active document is not an audio surface; otherwise the device counts
            // as valid if its ClassID equals any supported device value cast to int.
            IAudioSurfaceViewModel audioSurface = _activeDocumentTracker.ActiveDocument as IAudioSurfaceViewModel;
            if (audioSurface != null)
            {
                ISoundwebLondonNode selectedDevice = audioSurface.GetDevice;
                if (RoomCombinePoType.POInfo.SupportedDevices.Any(x => ((int)x) == selectedDevice.ClassID))
                    return true;
            }

            return false;
        }

        public override string DisplayName
        {
            get
            {
                return "Combinable Rooms";
            }
            set
            {
                //do nothing.
            }
        }        

        public override bool AreChildrenSorted
        {
            get
            {
                return true;
            }
        }
    }
}
