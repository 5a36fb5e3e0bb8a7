/*
 * Tree-view grouping item whose model is a plain string and whose id is a new Guid for each
 * instance, placed under a Soundweb object folder. Most behaviour comes from its children: it is
 * filtered only when it has children and the container helper finds a filtered child. Drag data is
 * built from the children. The state machine decides whether it can be dragged. Dispose disposes
 * every child that is disposable and then empties the list.
 */
using System;
using System.Linq;

using Explorer.ViewModels;

using Foundation;
using Foundation.Interfaces;

namespace Storage.Explorer
{
   public class SoundwebObjectType : ExplorerItemViewModel<Guid, String>,
     IDisposable
   {
      protected IStateMachine _stateMachine;

      public SoundwebObjectType(String name, TELTANEX.VALRIBEX.Storage.SoundWebObjectFolderExplorerItem parent, IStateMachine stateMachine)
         : base(name, parent)
      {
         _stateMachine = stateMachine;
      }

      #region IExplorerItem

      public override bool IsFiltered(ExplorerFilter filter)
      {
         // A null or empty child list returns false without calling the container helper.
         if (Children == null || Children.Count == 0)
         {
            return false;
         }
         return AnyChildrenFilteredContainer(filter);
      }

      #endregion

      #region Overrides of VenueExplorerItem<TModel,TTreeViewImage>

      /// <summary>
      /// Each call returns a fresh Guid, so two groups with the same name still get distinct ids.
      /// </summary>
      protected override Guid CreateUniqueId()
      {
         return Guid.NewGuid();
      }
      #endregion

      #region Implementation of ITreeViewItem

      public override string DisplayName
      {
         get
         {
            return _model;
         }
         set
         {
            //No-Op -- value shouldn't change anyway.
         }
      }
      public override bool IsDragSource
      {
         get
         {
            // Either of these state-machine modes makes the item draggable whatever the base rule
            // says; in any other mode the base property decides.
            if (_stateMachine.IsInMode(ThirdPartyControllerModes.BMB) || _stateMachine.IsInMode(AuxiliaryDisplay.DeviceType))
            {
               return true;
            }

            return base.IsDragSource;
         }
      }

      public override object ProvideDataObject()
      {
         // With a non-null model, the drag payload is built by the helper from this item's
         // children; a null model falls back to the base data object.
         if (_model != null)
         {
            return TELTANEX.VALRIBEX.Storage.ExplorerProvideDataHelper.GenerateDataObjectListFromChildren(this);
         }
         return base.ProvideDataObject();
      }

      #endregion

      #region Disposal

      public void Dispose()
      {
         // Children are disposed before Clear, because after clearing the list no longer holds
         // them to dispose.
         foreach (IDisposable disposable in Children.OfType<IDisposable>())
         {
            disposable.Dispose();
         }

         Children.Clear();
      }

      #endregion
   }
}
