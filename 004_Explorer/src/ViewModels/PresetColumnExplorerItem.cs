/*
 * A tree node for one preset column. The constructor requires an explorer and subscribes the node
 * to the state machine's online and offline modes. CleanUp undoes those subscriptions and empties
 * the children, so it must be called before the node is dropped. The node starts expanded. It can
 * be dragged only while online mode is not active, and the drag carries the preset model under a
 * named data format. A double-click asks the preset service to activate the preset view for the
 * model's group key and key.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using System.Drawing;
using System.Windows.Input;
using Utilities;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.ComponentModel;

namespace Explorer.ViewModels
{
    public class PresetColumnExplorerItem : VenueExplorerItem<IExplorerPresetModel, Image>,
                                          IPresetColumnExplorerItem
    {
        /// <summary>
        /// The data format name that ProvideDataObject uses for the model, so a drop target must
        /// ask for this exact string.
        /// </summary>
        internal const string EXPLORERPRESETMODEL = "ExplorerPresetModel";
        IExplorer _explorer;
        IStateMachine _stateMachine;
        IRalrarexPresetKey _ralraRexKey;
        public PresetColumnExplorerItem(IExplorerPresetModel model, IVenueExplorerItem parent, IExplorer explorer, IRalrarexPresetKey ralraRexKey)
            : base(model, parent)
        {
            // A null explorer is logged as a failure and then throws. Nothing is subscribed before
            // this check, so a failed construction leaves no state-machine subscription behind.
            if (explorer == null)
            {
                TelnetLog.Fail("PresetColumnExplorerItem Constructor. Parameter is null!!!");
                throw new System.ArgumentNullException("PresetColumnExplorerItem Constructor. Parameter is null!!!");
            }

            _explorer = explorer;
            _stateMachine = IoC.Get<IStateMachine>();
            TelnetLog.Assert(_stateMachine != null);
            _stateMachine.Subscribe(this, MainWorkflow.OnlineMode);
            _stateMachine.Subscribe(this, MainWorkflow.OfflineMode);
            // Set on the field, so no expansion change notification is raised during construction.
            _isExpanded = true;
            _ralraRexKey = ralraRexKey;          
        }

        public void CleanUp()
        {
            _stateMachine.Unsubscribe(this, MainWorkflow.OnlineMode);
            _stateMachine.Unsubscribe(this, MainWorkflow.OfflineMode);
            Children.Clear();
        }

        public override bool IsFiltered(ExplorerFilter filter)
        {
            // True whenever the PresetModel flag is set, whatever other flags the filter has.
            return (filter & ExplorerFilter.PresetModel) != 0;
        }


        public override bool AreChildrenSorted
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The image key is already an Image, so it is returned unchanged.
        /// </summary>
        protected override Image GDIImageHook(Image treeViewImage)
        {
            return treeViewImage;
        }

        public override bool IsDragSource
        {
            get
            {
                return !IsOnlineModeActive;
            }
        }
        
        public override object ProvideDataObject()
        {
            return new DataObject(EXPLORERPRESETMODEL, this._model);
        }        

        public override bool HasContextMenu
        {
            get
            {
                return false;
            }
        }

        public override bool CanEditName
        {
            get
            {
                return false;
            }
        }

        public override string DisplayName
        {
            get
            {
                return base.DisplayName;
            }
            set
            {
                // Null or empty names are ignored and the current name is kept.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                base.DisplayName = value;
            }
        }

        public override string AdditionalNameInfo
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The setter also writes the key into the model, so the model and this node keep the same
        /// key. The cast means the model must be an IExplorerPresetModel.
        /// </summary>
        public IRalrarexPresetKey RALRAREXKey { get { return _ralraRexKey; } set { _ralraRexKey = value; (Model as IExplorerPresetModel).RalrarexKey = value; } }

        protected override void CreateContextMenuItems(BindableCollection<MenuItemViewModel> ContextMenuItems)
        {
            // "Expand All" context menu
            MenuItemViewModel miExpAll = new MenuItemViewModel("Expand All");
            // Both entries can always run; they expand or collapse the whole subtree.
            miExpAll.Command = new RelayCommand(o => { ExpandAll(true); }, O => true);
            ContextMenuItems.Add(miExpAll);

            // "Collapse All" context menu
            MenuItemViewModel miColAll = new MenuItemViewModel("Collapse All");
            miColAll.Command = new RelayCommand(o => { ExpandAll(false); }, O => true);
            ContextMenuItems.Add(miColAll);
        }

        private bool IsOnlineModeActive
        {
            get
            {
                // Checked against the active modes each time, so drag permission follows mode
                // changes without any cached state.
                return _stateMachine.ActiveModes.Contains(MainWorkflow.OnlineMode);
            }
        }

        public void HandleDoubleClick(MouseButtonEventArgs e)
        {
            var model = Model as IExplorerPresetModel;
            // The model is cast without a null check and passed straight to the preset service.
            PresetServiceProvider.Instance.ActivatePresetVM(model.GroupKey, model.RalrarexKey);            
        }

        [Browsable(false)]
        public bool CanDoubleClickNonSelectable { get { return false; } }
    }
}
