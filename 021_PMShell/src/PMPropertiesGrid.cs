namespace PMShell
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;
    using Caliburn.Micro;
    using Foundation;
    using Foundation.Events;
    using Foundation.Interfaces;
    using Infragistics.Windows.DockManager;
    using Utilities;

    /// <summary>
    /// The properties pane: a property grid showing what is selected, on the venue or in a panel
    /// designer (which hands it its selection). The shell docks it on the right at start.
    /// </summary>
    public class PMPropertiesGrid : LegacyScreen, IPropertiesGrid
    {
        private readonly PropertyGrid _grid = new PropertyGrid { Dock = DockStyle.Fill };

        /// <summary>
        /// The value of each shown property when RefreshProperty last looked at it.
        /// </summary>
        private readonly Dictionary<Tuple<object, string>, object> _refreshedValues = new Dictionary<Tuple<object, string>, object>();

        public PMPropertiesGrid(IEventAggregator events)
        {
            DisplayName = "Properties";
            Controls.Add(_grid);
            events.Subscribe(this);
        }

        [Browsable(false)]
        public override DockManagerSettings DefaultDisplaySettings
        {
            get { return new DockManagerSettings(false, PaneLocation.DockedRight, true, false, true, true, false); }
        }

        [Browsable(false)]
        public object SelectedObject
        {
            get { return _grid.SelectedObject; }
            set { SelectedObjects = value == null ? null : new[] { value }; }
        }

        /// <summary>
        /// The objects shown; null entries are left out and null shows nothing.
        /// </summary>
        [Browsable(false)]
        public object[] SelectedObjects
        {
            get { return _grid.SelectedObjects; }
            set
            {
                _refreshedValues.Clear();
                _grid.SelectedObjects = (value ?? new object[0]).Where(o => o != null).ToArray();
            }
        }

        /// <summary>
        /// Rebuilds the grid, or once the running property grid suspension ends.
        /// </summary>
        public void RefreshGrid()
        {
            if (PropertyGridSuspendAction.IsSuspended())
            {
                PropertyGridSuspendAction.MarkForRefresh(this);
                return;
            }
            _grid.Refresh();
        }

        public void RefreshProperties(object target)
        {
            if (IsShown(target))
                RefreshGrid();
        }

        public void RefreshProperty(object target, string propName)
        {
            if (!IsShown(target))
                return;
            var property = TypeDescriptor.GetProperties(target)[propName];
            if (property == null)
                return;

            var key = Tuple.Create(target, propName);
            var value = property.GetValue(target);
            object refreshed;
            if (_refreshedValues.TryGetValue(key, out refreshed) && Equals(refreshed, value))
                return;
            _refreshedValues[key] = value;
            RefreshGrid();
        }

        private bool IsShown(object target)
        {
            return target != null && _grid.SelectedObjects.Contains(target);
        }

        /// <summary>
        /// A selection shows what is selected; a deselection alone takes what it names away.
        /// </summary>
        public void Handle(SelectionEvent message)
        {
            var selected = message.SelectedItems ?? new object[0];
            SelectedObjects = selected.Length > 0
                ? selected
                : _grid.SelectedObjects.Except(message.DeselectedItems ?? new object[0]).ToArray();
        }

        /// <summary>
        /// Another workspace shows its own selection, if it has one.
        /// </summary>
        public void Handle(WorkspaceChangedMessage message)
        {
            var workspace = message.Workspace as IHaveSelectedItems;
            SelectedObjects = workspace == null ? null : workspace.GetSelection().ToArray();
        }

        /// <summary>
        /// A new mode or user may change which properties can be edited.
        /// </summary>
        public void Handle(IModeEnteredMessage message)
        {
            RefreshGrid();
        }

        public void Handle(ISessionChangedMessage message)
        {
            RefreshGrid();
        }

        public void RevertToDefault()
        {
            SelectedObjects = null;
        }
    }
}
