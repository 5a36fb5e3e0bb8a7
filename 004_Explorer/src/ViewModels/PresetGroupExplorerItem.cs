/*
 * A tree node for a group of presets. It follows the same steps as the preset column node: the
 * constructor requires an explorer and subscribes to the online and offline modes, and CleanUp
 * must be called to unsubscribe and clear the children. Dragging is allowed only outside online
 * mode. The differences are that a group starts collapsed, a double-click activates the group by
 * its group key alone, and the node exposes the model's group key.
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
    public class PresetGroupExplorerItem : VenueExplorerItem<IExplorerPresetModel, Image>,
                                          IPresetGroupExplorerItem
    {
        internal const string EXPLORERPRESETMODEL = "ExplorerPresetModel";
        IExplorer _explorer;
        IStateMachine _stateMachine;
        public PresetGroupExplorerItem(IExplorerPresetModel model, IVenueExplorerItem parent, IExplorer explorer)
            : base(model, parent)
        {
            // A null explorer is logged as a failure and throws before any subscription is made.
            if (explorer == null)
            {
                TelnetLog.Fail("PresetGroupExplorerItem Constructor. Parameter is null!!!");
                throw new System.ArgumentNullException("PresetGroupExplorerItem Constructor. Parameter is null!!!");
            }

            _explorer = explorer;
            _stateMachine = IoC.Get<IStateMachine>();
            TelnetLog.Assert(_stateMachine != null);
            _stateMachine.Subscribe(this, MainWorkflow.OnlineMode);
            _stateMachine.Subscribe(this, MainWorkflow.OfflineMode);
            // Groups start collapsed; the state is set on the field, so no notification is raised.
            _isExpanded = false;
        }

        public void CleanUp()
        {
            _stateMachine.Unsubscribe(this, MainWorkflow.OnlineMode);
            _stateMachine.Unsubscribe(this, MainWorkflow.OfflineMode);
            Children.Clear();
        }

        public override bool IsFiltered(ExplorerFilter filter)
        {
            // True whenever the PresetModel flag is set in the filter.
            return (filter & ExplorerFilter.PresetModel) != 0;
        }


        public override bool AreChildrenSorted
        {
            get
            {
                return false;
            }
        }

        protected override Image GDIImageHook(Image treeViewImage)
        {
            return treeViewImage;
        }

        public override bool IsDragSource
        {
            get
            {
                // While online mode is active the group cannot be dragged.
                return !IsOnlineModeActive;
            }
        }

        public override object ProvideDataObject()
        {
            // The drag data carries the model under the same format name that the column node
            // uses, so one drop handler can accept both kinds of node.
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

        private bool IsOnlineModeActive
        {
            get
            {
                return _stateMachine.ActiveModes.Contains(MainWorkflow.OnlineMode);
            }
        }

        public void HandleDoubleClick(MouseButtonEventArgs e)
        {
            var model = Model as IExplorerPresetModel;
            // Only the group key is passed, unlike the column node, which also passes its own key.
            PresetServiceProvider.Instance.ActivatePresetVM(model.GroupKey);            
        }

        [Browsable(false)]
        public bool CanDoubleClickNonSelectable { get { return false; } }

        public IRalrarexPresetKey GroupKey { get { return _model.GroupKey; } }
    }
}
