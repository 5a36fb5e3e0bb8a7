/*
 * Capsule view model with WPF bounds, its view and its parent capsule, plus change notification
 * and disposal.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Foundation.Interfaces
{
    public interface ICapsuleViewModel : INotifyPropertyChanged, IDisposable
    {
        Rect RectangleBounds { get; }

        ICapsuleView CapsuleView { get; }

        ICapsuleViewModel ParentCapsule { get; }
    }
}
