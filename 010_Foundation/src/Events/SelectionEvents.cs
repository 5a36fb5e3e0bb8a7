/*
 * Message types that pass selection, device, routing and file-state changes between parts of the
 * program. Most are plain field bags or empty classes whose type alone conveys the change. Only
 * ExplorerSelectedItemsEvent, ListChangedEventArgs and SetPoHighlightEvent do work in their
 * constructors. Of these, only ExplorerSelectedItemsEvent copies its input, so later edits to the
 * caller's lists do not reach it.
 */
using Foundation.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Foundation.Events
{
    /// <summary>
    /// Both arrays are untyped and start as null, since nothing here initializes them; receivers
    /// must allow for null.
    /// </summary>
    public class ChannelSelectionEvent
    {
        public object[] SelectedItems;
        public object[] DeselectedItems;
        public SelectionSourceType SourceType;
    }

    public class NetworkShuttingDownEvent
    {
        public bool IsShuttingDown;
    }

    public class DeviceAssociationChangedEvent
    {
        public IVenueElementKey Key;
        public bool IsAssociated;
    }

    public class DeviceRemovedUpdateMarkerEvent
    {
        public IAKGDevice Device;
    }

    public class HUBSelectionChangedEvent
    {
        public IVenueElementKey Key;
        public bool IsHubSelected;
    }

    public class VELROVELStateVariableChangedEvent
    {
        public IAKGSVObject SVObject;
    }

    public class DeviceLocateChangedEvent
    {
        public int SlotIndex;
        public bool IsLocated;
    }

    public class ZipCodeDataBaseReadEvent
    {
        public ZipCodeDataType DataType;
    }

    public class BandNameChanged
    {
        public string Name;
        public int DeviceAddress;
    }

    public class TPProductSelctionChanged
    {
        public int ID;
    }

    public class HubOnlineStatusChanged
    {
        public Boolean Status;
        public int Address;
    }

    public class VELROVELVirtualDeviceCollectionChanged
    {
        public INode Node;
        public bool IsAdded;
        public int SlotIndex;
        public int DevieType;
        public bool IsNeedToAddVenueDevice;
    }

    public class VELROVELDeviceViewModelCreated
    {
        public Interfaces.VELROVEL.IAKGHubNode Node;
    }

    public class IChangedAssociation
    {
        public Interfaces.VELROVEL.IAKGNHNode Device;
    }

    public class ExplorerSelectedItemsEvent
    {
        private List<ITreeViewItem> _selectedItem = new List<ITreeViewItem>();
        private List<ITreeViewItem> _unselectedItem = new List<ITreeViewItem>();

        /// <summary>
        /// Copies each given list into its own list, so later edits by the caller don't show
        /// through. A null argument leaves that list empty rather than null, so readers need no
        /// null check.
        /// </summary>
        public ExplorerSelectedItemsEvent(List<ITreeViewItem> selectedItems, List<ITreeViewItem> unselectedItems)
        {
            if (selectedItems != null)
            {
                this._selectedItem.Clear();
                this._selectedItem.AddRange(selectedItems.ToList());
            }

            if (unselectedItems != null)
            {                
                this._unselectedItem.Clear();
                this._unselectedItem.AddRange(unselectedItems.ToList());
            }                

        }

        /// <summary>
        /// Returns the event's own list, so a subscriber that edits it changes what every later
        /// reader of this instance sees.
        /// </summary>
        public List<ITreeViewItem> SelectedItems { get { return _selectedItem; } }
        public List<ITreeViewItem> UnselectedItems { get { return _unselectedItem; } }

    }

    public class FilterBusChanged
    {
    }

    public class FileNewEvent { }

    public class FileClearEvent { }

    public class ListChangedEventArgs<T> : EventArgs
    {
        public List<T> AddedItems { get; private set; }

        public List<T> RemovedItems { get; private set; }

        /// <summary>
        /// Both lists default to null and are stored by reference, not copied. Receivers must
        /// handle null and will see any later edits the sender makes.
        /// </summary>
        public ListChangedEventArgs(List<T> addedItems = null, List<T> removedItems = null)
        {
            this.AddedItems = addedItems;

            this.RemovedItems = removedItems;
        }
    }

    public class ResetPoHighlightEvent
    {
    }
    /// <summary>
    /// Holds one processing object, fixed at construction and exposed read-only; a null argument is
    /// stored as is.
    /// </summary>
    public class SetPoHighlightEvent
    {
        IProcessingObject _processingObject;
        public SetPoHighlightEvent(IProcessingObject processingObject)
        {
            _processingObject = processingObject;
        }

        public IProcessingObject SelectedProcessingObject
        {
            get
            {
                return _processingObject;
            }
        }
    }

    public class ResetRuleEvent
    {
    }

    public class BLURoutedAudioEvent
    {
        public IVenueElementKey Key;
        public bool IsBLUDestination;
    }

    public class AVBRoutedAudioEvent
    {
        public IVenueElementKey Key;
        public bool IsAVBDestination;
    }

    /// <summary>
    /// Has the same fields as ChannelSelectionEvent but is a separate type, so code written for one
    /// does not accept the other.
    /// </summary>
    public class SelectionEvent
    {
        public object[] SelectedItems;
        public object[] DeselectedItems;
        public SelectionSourceType SourceType;
    }

    public class RouteAudioChangedEvent
    {
    }

    public class SetOpacityEvent
    {
    }
}
