/*
 * Building view model over an IBuildingModel that combines selection, resizing, export, search and
 * mode handling. It redeclares RectangleBounds with new as a WPF Rect, which hides an inherited
 * member of that name, and it exposes SetScaleFactor.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IBuildingViewModel : IResizableObject, IParentSelectable, IHaveDataModel<IBuildingModel>, IDoubleClickAction, IHaveVenueObjectChildren, IExport, IEquatable<IVenueObject>, IHiddenProperties, IHandleModeChanged<IModeChangedMessage>, IHaveExtendedRectangleBounds, ICanDefySnapping, ISupportCollectionSearch
    {
        new System.Windows.Rect RectangleBounds { get; }

        void SetScaleFactor();
        
    }
}
