/*
 * The root tree node for the presets branch. It takes its id from the key it is given, starts
 * collapsed and has a fixed display name. It passes the filter only when the preset flag is set,
 * the base check passes, and the preset service allows config parameter presets to be shown. The
 * icon is loaded from an application resource on first use. A double-click activates the preset
 * view with no arguments, and the context menu offers expand-all and collapse-all.
 */
using Utilities;
using Foundation.Interfaces;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;

namespace Explorer.ViewModels
{
    public class PresetsRootExplorerItem : RootExplorerItem, IPresetsRootExplorerItem
    {
         
        protected Brush _rootImage;

        #region Constructor

        public PresetsRootExplorerItem(IVenueElementKey key)
        {
            // The key is stored directly as the node id; no null check is made.
            _id = key;
            _isExpanded = false;
        }

        #endregion

        public override bool IsFiltered(ExplorerFilter filter)
        {
            // All three conditions must hold. Even with the flag set, the node fails the filter
            // whenever the preset service does not allow presets to be shown.
            return (filter.HasFlag(ExplorerFilter.PresetModel)) && base.IsFiltered(filter)
                && PresetServiceProvider.Instance.CanShowConfigParameterPresets;
        }

        public override bool AreChildrenSorted
        {
            get
            {
                return false;
            }
        }

        public override bool HasContextMenu
        {
            get
            {
                return true;
            }
        }

        public override string DisplayName
        {
            get
            {
                // The setter ignores any value, so this name cannot be changed.
                return "Soundweb London Presets";
            }
            set
            {
            }
        }

        #region IDoubleClickAction

        public void HandleDoubleClick(MouseButtonEventArgs e)
        {
            PresetServiceProvider.Instance.ActivatePresetVM();           
        }

        #endregion

        #region image and context menu
        public override Brush IconBrush
        {
            get
            {
                // The brush is built from a pack URI into the shell assembly's resources the first
                // time it is read. Later reads return the cached brush.
                if (_rootImage == null)
                {
                    Uri u = new Uri(string.Format("pack://application:,,,/PMShell;component/Resources/{0}",
                        "Soundweb London.png"), UriKind.Absolute);
                    _rootImage = new ImageBrush(new BitmapImage(u));
                    return _rootImage;
                }
                return _rootImage;
            }
        }


        protected override void CreateContextMenuItems(BindableCollection<MenuItemViewModel> ContextMenuItems)
        {
            // "Expand All" context menu
            MenuItemViewModel miExpAll = new MenuItemViewModel("Expand All");
            miExpAll.Command = new RelayCommand(o => { ExpandAll(true); }, O => true);
            ContextMenuItems.Add(miExpAll);

            // "Collapse All" context menu
            MenuItemViewModel miColAll = new MenuItemViewModel("Collapse All");
            // Collapse All calls CollapseChildren instead of ExpandAll(false), the call that
            // Expand All mirrors.
            miColAll.Command = new RelayCommand(o => { CollapseChildren(); }, O => true);
            ContextMenuItems.Add(miColAll);
        }

        #endregion

        [System.ComponentModel.Browsable(false)]
        public bool CanDoubleClickNonSelectable { get { return false; } }
    }
}
