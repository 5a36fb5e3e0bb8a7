/*
 * Presents a sub-configuration as a folder item in the explorer tree. Its name and surface screen
 * key are read from the SubConfig held by the item data. The constructor subscribes to the
 * sub-configuration's NameChanged, and Dispose removes that handler, so Dispose has to run for the
 * subscription to end. A double-click opens the associated surface when the device found for the
 * item's node is a Soundweb device, then fires the selection event, with auto-compositing switched
 * on for the duration. A drag collects each child's drag data into a list, and items of this type
 * sort among themselves by name.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Explorer.ViewModels;
using Foundation;
using Foundation.Interfaces;
using Foundation.Interfaces.Venue;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Caretaker = Foundation.Caretaker;

namespace TELTANEX.VALRIBEX.Storage
{
    public class LogicSubConfigurationExplorerItem : LogicFolderExplorerItem, IDoubleClickAction
    {
        public LogicSubConfigurationExplorerItem(ISubConfigurationExplorerItemData data, IDeviceExplorerItem parent,
                                                 IWindowGovernor windowGovernor, IPreferences preferences,
                                                 IStateMachine stateMachine, IDeviceWindowHelper deviceWindowHelper)
            : base(data, parent, windowGovernor, preferences, stateMachine, deviceWindowHelper)
        {
            var config = (_data as ISubConfigurationExplorerItemData).SubConfig;
            TelnetLog.Assert(config != null, "A bad model was given to LogicSubConfigurationExplorerItem");
            // The handler refreshes DisplayName and collapses the parent; Dispose unhooks the same
            // handler.
            config.NameChanged += SoundWebLondonObjectExplorerItem_NameChanged;
        }

        protected override IWireSurfaceScreenKey ScreenKey
        {
            get { return (_data as ISubConfigurationExplorerItemData).SubConfig.SurfaceScreenKey; }
        }

        public override string DisplayName
        {
            get { return ((_data as ISubConfigurationExplorerItemData).SubConfig as INameable).Name; }
            // The name cannot be set through this item. It changes through the sub-configuration,
            // whose NameChanged event then refreshes this item.
            set { TelnetLog.Fail("Cannot set the DisplayName of LogicSubConfigurationExplorerItem"); }
        }

        #region IDoubleClickAction

        public void HandleDoubleClick(MouseButtonEventArgs e)
        {
            // Auto-compositing is switched on here and switched back off after the selection event
            // has fired.
            Caretaker.Instance.IsAutoCompositing = true;
            // The surface is opened only when the device view model for this item's node is an
            // ISoundwebDeviceViewModel. Otherwise only the selection event below fires.
            if ((_deviceWindowHelper.GetDevice(_model.INode) as ISoundwebDeviceViewModel) != null)
            {
                ObjectExplorerItem.WPFDeviceScreenManager.FindOrCreateAndThenShowScreen(
                    (_data as ISubConfigurationExplorerItemData).SubConfig.AssociatedSurface);
                // Pumps pending Windows Forms messages, so the screen that was just shown can
                // process them before the selection event fires.
                System.Windows.Forms.Application.DoEvents();
            }
            (_data as ISubConfigurationExplorerItemData).SubConfig.FireExplorerSelectionEvent();
            Caretaker.Instance.IsAutoCompositing = false;
        }

        public bool CanDoubleClickNonSelectable
        {
            get { return false; }
        }
        #endregion //IDoubleClickAction

        #region Memory Management
        public override void Dispose()
        {
            (_data as ISubConfigurationExplorerItemData).SubConfig.NameChanged -= SoundWebLondonObjectExplorerItem_NameChanged;
            base.Dispose();
        }
        #endregion

        #region IDragSource
        public override object ProvideDataObject()
        {
            // Returns a List of DataObject, not a single DataObject. Children that return null are
            // skipped, so the list is empty when no child offers data.
            var dataObjects = new List<IDataObject>();
            if (this.Children != null)
            {
                foreach (ITreeViewItem tvi in this.Children)
                {
                    object o = tvi.ProvideDataObject();
                    if (o != null)
                        dataObjects.Add(new DataObject(o));
                }
            }

            return dataObjects;
        }
        #endregion

        #region Event Handlers
        private void SoundWebLondonObjectExplorerItem_NameChanged(string newName)
        {
            NotifyOfPropertyChange(() => DisplayName);
            // Every rename collapses the parent item as well as refreshing this item's name.
            this.Parent.IsExpanded = false;
        }
        #endregion //Event Handlers

        public override int CompareTo(object obj)
        {
            var otherConfig = obj as LogicSubConfigurationExplorerItem;

            // Items of another type fall back to the base ordering, as do pairs where either model
            // is null.
            if (otherConfig == null)
            {
                return base.CompareTo(obj);
            }

            var thisConfigModel = _model;
            var thatConfigModel = otherConfig._model;


            if (thisConfigModel == null || thatConfigModel == null)
            {
                return base.CompareTo(obj);
            }

            // Two sub-configuration items are ordered by string.CompareTo on their names, which is
            // culture-sensitive.
            return (thisConfigModel as INameable).Name.CompareTo((thatConfigModel as INameable).Name);
        }

    }
}
