/*
 * Drawing view model that holds capsule view models, exposes them read-only, and changes them
 * through AddCapsule and RemoveCapsule. It raises events for appearance and scale-threshold
 * changes, and FireScaleThresholdChangedEvent lets other code raise the scale-threshold event with
 * a new scale.
 */
using PMComponents;
using System;
using System.Collections.ObjectModel;
using Caliburn.Micro;

namespace Foundation.Interfaces
{
    public interface IManualCapsuleDrawingViewModel : ISurfaceObject, ISelectable, IVisible, IMovable,
                                                      Caliburn.Micro.INotifyPropertyChangedEx, ICanCutAndCopy
    {
        event EventHandler<AppearanceHasChangedEventArgs> AppearanceHasChanged;

        event EventHandler<ScaleThresholdChangedEventArgs> ScaleThresholdChanged;

        void FireScaleThresholdChangedEvent(double newThresholdScale);

        void AddCapsule(ICapsuleViewModel capsule);

        void RemoveCapsule(ICapsuleViewModel capsule);

        /// <summary>
        /// A ReadOnlyCollection wrapper gives callers no way to add or remove capsules through this
        /// property.
        /// </summary>
        ReadOnlyCollection<ICapsuleViewModel> Capsules { get; }
    }
}
