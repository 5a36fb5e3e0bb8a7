/*
 * Wraps a dockable pane that holds an IWindowViewModel, with its Infragistics dock location,
 * visibility, close, activation and focus.
 */
using System;
using Caliburn.Micro;

namespace Foundation.Interfaces
{
    public interface IMobilePane : IHaveDisplayName
    {
        IWindowViewModel ViewModel { get; }
        Infragistics.Windows.DockManager.PaneLocation PaneLocation { get; }
        System.Windows.Visibility Visibility { get; set; }

        void Close();
        /// <summary>
        /// Closing uses a CancelEventHandler, so its subscribers receive a cancelable argument.
        /// </summary>
        event System.ComponentModel.CancelEventHandler Closing;
        event System.EventHandler Closed;
        void Activate();
        void Focus();
    }
}
