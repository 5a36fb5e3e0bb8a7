using System;
using Caliburn.Micro;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Holds the venue's layers and keeps one of them active.
    /// </summary>
    public interface ILayerConductor : IConductor, IActivate, IDeactivate
    {
        ILayer ActiveItem { get; }
        IObservableCollection<ILayer> Items { get; }
        /// <summary>
        /// True while SwitchTo has a layer active in place of the previous one.
        /// </summary>
        bool IsSwitchingLayer { get; }
        void ActivateItem(ILayer layer);
        /// <summary>
        /// Activates the layer until the returned object is disposed, then the previous one again.
        /// </summary>
        IDisposable SwitchTo(ILayer layer);
    }
}
