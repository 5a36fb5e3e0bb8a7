/*
 * Minimal tree item for a resizable model that shows its tree-view image unchanged and counts as
 * filtered only when the filter includes the CompositingModel flag.
 */
using System.Drawing;

using Explorer.ViewModels;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
   public class SimpleExplorerItem : VenueExplorerItem<IResizableModel, Image>
   {
      public SimpleExplorerItem(IResizableModel model, IVenueExplorerItem parent)
         : base(model, parent)
      {
      }

      protected override Image GDIImageHook(Image treeViewImage)
      {
         return treeViewImage;
      }

      #region Overrides of ExplorerItemViewModel

      public override bool IsFiltered(ExplorerFilter filter)
      {
         // Other flags, alone or combined, don't affect the result.
         return filter.HasFlag(ExplorerFilter.CompositingModel);
      }

      #endregion
   }
}
