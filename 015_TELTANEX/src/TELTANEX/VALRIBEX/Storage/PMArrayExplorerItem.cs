/*
 * Tree item for a node collection that takes most of its state from its children. It is locating
 * or matched when any child is, and its display name gets the collection ID as a prefix when the
 * model exposes one. The constructor subscribes to the event aggregator for match-change messages
 * and, when node events are given, to device-state changes, and both are forwarded to base
 * container helpers. Expanding or collapsing publishes an expansion event. Dispose undoes both
 * subscriptions and clears the children.
 */
using System;
using System.Drawing;
using System.Linq;

using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;

using Explorer.ViewModels;

using TELTANEX.VALRIBEX.Storage.Interfaces;
using Foundation.Events;

namespace TELTANEX.VALRIBEX.Storage
{
   public class PMArrayExplorerItem : PMModifyableExplorerItem<INodeCollection>,
                              IHandle<ExplorerItemIsMatchChangedMessage>,
                              IDisposable
   {
      /// <summary>
      /// Used both to receive match-change messages and to publish expansion events; subscribed in
      /// the constructor and unsubscribed in Dispose.
      /// </summary>
      private readonly IEventAggregator _eventAggregator;

      /// <summary>
      /// May be null, in which case no device-state handler is attached or detached.
      /// </summary>
      private readonly INodeEvents _nodeEvents;

      public PMArrayExplorerItem(INodeCollection model,
                         IVenueExplorerItem                 parent,
                         object networkSynchronizationViewModel,
                         IEventAggregator eventAggregator,
                         INodeEvents nodeEvents)
         : base(model, parent, networkSynchronizationViewModel)
      {
         // Only the aggregator is checked here; node events may be null, and both Dispose and the
         // subscription just below allow for that.
         GuardClause.Confirm("PMArray ExplorerItem C'tor", eventAggregator);
         _eventAggregator = eventAggregator;
         _nodeEvents = nodeEvents;
         // Registers this item for Handle(ExplorerItemIsMatchChangedMessage); the matching
         // Unsubscribe happens only in Dispose.
         _eventAggregator.Subscribe(this);
         if (_nodeEvents != null)
         {
            _nodeEvents.DeviceStateChanged += _nodeEvents_DeviceStateChanged;
         }
      }

      #region IPMHaveDeviceLocate

      public override bool IsLocating
      {
         get
         {
            if (Children == null || Children.Count == 0)
            {
               return false;
            }

            // Children that don't implement IPMHaveDeviceLocate are skipped, and the first child
            // that is locating ends the scan.
            foreach (var d in Children)
            {
               var r = d as IPMHaveDeviceLocate;
               if (r != null && r.IsLocating)
               {
                  return true;
               }
            }

            return false;
         }
      }

      #endregion

      #region Overrides of VenueExplorerItem

      public override string DisplayName
      {
         get
         {
            var nodeCollectionId = _model as INodeCollectionId;
            if (nodeCollectionId != null)
            {
               // For example, ID 4 with base name "Array" gives "4 : Array"; the setter stores the
               // value without the prefix.
               return nodeCollectionId.ID + " : " + base.DisplayName;
            }

            return base.DisplayName;
         }
         set
         {
            base.DisplayName = value;
         }
      }

      /// <summary>
      /// Reads and writes the unprefixed base name, unlike DisplayName, which adds the collection
      /// ID when reading.
      /// </summary>
      public string OnlineName
      {
         get
         {
            return base.DisplayName;
         }

         set
         {
            base.DisplayName = value;
         }
      }

      public override bool IsExpanded
      {
         get
         {
            return base.IsExpanded;
         }
         set
         {
            // The base value is set before publishing, so listeners see the item already expanded
            // or collapsed when the event carries the new value.
            base.IsExpanded = value;
            _eventAggregator.Publish(new PMMatchedContainerItemExpansionEvent
                                     {
                                        ContainerItem = this,
                                        IsExpanded = value
                                     });
         }
      }

      #endregion

      #region Implementation of IPMExplorerItem

      public string ContainerInfo
      {
         get
         {
            return String.Empty;
         }
      }

      #endregion

      #region Overrides of ExplorerItemViewModel

      public override int IconIndex
      {
         get
         {
            // A fixed icon index, independent of the item's state.
            return 3;
         }
      }

      #region Overrides of PMModifyableExplorerItem

      public override bool IsFiltered(ExplorerFilter filter)
      {
         // The item counts as filtered whenever the filter includes Matches; other flags play no
         // part.
         return filter.HasFlag(ExplorerFilter.Matches);
      }

      public override bool IsMatched
      {
         get
         {
            // The getter is derived from the children only; the value the setter stores on the
            // base is never read back here.
            return Children.Any(d => d.IsMatched);
         }
         set
         {
            base.IsMatched = value;
         }
      }

      #endregion

      /// <summary>
      /// The tree-view image is returned unchanged.
      /// </summary>
      protected override Image GDIImageHook(Image treeViewImage)
      {
         return treeViewImage;
      }

      #endregion

      #region Implementation of IHandle<ExplorerItemIsMatchChangedMessage>

      public void Handle(ExplorerItemIsMatchChangedMessage message)
      {
         HandlesIsMatchedChangedForContainer(message);
      }

      #endregion

      #region Disposal

      /// <summary>
      /// Passes the node address and new state to the base container helper.
      /// </summary>
      void _nodeEvents_DeviceStateChanged(ushort nodeAddress, enDeviceState deviceState)
      {
         HandleDeviceStateChangedForContainer(nodeAddress, deviceState);
      }

      public void Dispose()
      {
         if (_nodeEvents != null)
         {
            _nodeEvents.DeviceStateChanged -= _nodeEvents_DeviceStateChanged;
         }
         
         // Removes the registration made in the constructor; the children are then cleared without
         // being disposed.
         _eventAggregator.Unsubscribe(this);
         Children.Clear();
      }

      #endregion
   }
}
