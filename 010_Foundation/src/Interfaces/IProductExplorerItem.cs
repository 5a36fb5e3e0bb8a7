/*
 * Explorer tree item holding a QuantityItem<IProductInfo> that can be compared, dragged and singly
 * selected.
 */
using System;
using Caliburn.Micro;

namespace Foundation.Interfaces
{
   public interface IProductExplorerItem :
      ICollectionViewSupport,
      IComparable,
      IDragSource,
      ITreeViewItem,
      ISingleSelectItem
	{
		QuantityItem<IProductInfo> Product { get; set; }
	}
}
