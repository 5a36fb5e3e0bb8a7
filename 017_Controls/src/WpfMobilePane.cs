/*
 * Adapts a ContentPane that holds a window view model to the application's pane interfaces. The
 * constructor hides the close, pin and position-menu buttons and relays the pane's Closing and
 * Closed to this wrapper's own events. After Closed, the wrapper asks the reaper to reap itself.
 * AllowUnpinning switches the pane between a locked-down state and its saved settings through
 * PinDownSettings. Dispose removes the two relays.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Caliburn.Micro;
using Foundation.Interfaces;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;

namespace Controls
{
    public class WpfMobilePane : IContentPane, IMobilePane, IHaveDisplayName, IUtilizeContentPane, IDisposable
    {
        public IWindowViewModel ViewModel { get; private set; }
        private ContentPane _contentPane;
        private PinDownSettings _pinDownSettings;
        private readonly IGrimReaper _reaper;

        public WpfMobilePane(IWindowViewModel viewModel, ContentPane contentPane, IGrimReaper reaper)
        {
            ViewModel = viewModel;
            _contentPane = contentPane;
            _pinDownSettings = new PinDownSettings();

            _reaper = reaper;

          // The hidden buttons are the state that PinDownSettings captures on a later pin-down.
          // For example, pinning and then unpinning restores them as hidden, not visible.
          _contentPane.CloseButtonVisibility = Visibility.Hidden;
            _contentPane.PinButtonVisibility = Visibility.Hidden;
            _contentPane.WindowPositionMenuVisibility = Visibility.Hidden;

            _contentPane.Closing += _contentPane_Closing;
            _contentPane.Closed += _contentPane_Closed;
        }

        private void _contentPane_Closed(object sender, PaneClosedEventArgs e)
        {
            // Subscribers see Closed before the wrapper is reaped.
            Closed?.Invoke(sender, e);
            _reaper.Reap(this);
        }

        private void _contentPane_Closing(object sender, PaneClosingEventArgs e)
        {
            // The pane's own cancel survives through the OR, so subscribers can add a veto but
            // cannot lift one. All handlers share one CancelEventArgs, so a later handler can
            // overwrite an earlier handler's Cancel.
            if (Closing != null)
            {
                var cancelArgs = new CancelEventArgs();
                Closing(sender, cancelArgs);
                e.Cancel = cancelArgs.Cancel || e.Cancel;
            }
        }

        public PaneLocation PaneLocation { get { return _contentPane.PaneLocation; } }

        public Visibility Visibility
        {
            get { return _contentPane.Visibility; }
            set { _contentPane.Visibility = value; }
        }

        public bool AllowUnpinning
        {
            get { return _pinDownSettings.AllowUnpinning; }

            set
            {
                // Setting the current value again does nothing. For example, a second false would
                // otherwise overwrite the saved settings with the locked ones, and unpinning could
                // then never restore the originals.
                if (AllowUnpinning != value)
                {
                    if (value) _pinDownSettings.RestoreOldSettings(_contentPane);
                    else _pinDownSettings.PinDownAndRememberOldSettings(_contentPane);
                }
            }
        }

        public bool AllowClose
        {
            get { return _contentPane.AllowClose; }
            // While the pane is pinned down, a value written here is replaced by the saved value
            // when it is unpinned.
            set { _contentPane.AllowClose = value; }
        }

        #region private classes

        /// <summary>
        /// Saves the pane's docking settings before locking it in place, so unpinning can restore
        /// them exactly. AllowUnpinning starts true, as a new pane is not pinned down.
        /// </summary>
        private class PinDownSettings
        {
            public bool AllowUnpinning { get; private set; } = true;
            private bool _allowClose;
            private bool _allowInDocumentHost;
            private bool _allowFloatingOnly;
            private bool _allowDockingInTabGroup;
            private bool _allowDocking;
            private bool _allowPinning;
            private bool _isPinned;
            private Visibility _closeButtonVisibility;
            private Visibility _pinButtonVisibility;
            private Visibility _windowPositionMenuVisibilty;

            /// <summary>
            /// The current values are captured first, then the pane is locked: pinned, with no
            /// docking, floating, tabbing, pinning or closing, and with its buttons hidden.
            /// </summary>
            public void PinDownAndRememberOldSettings(ContentPane contentPane)
            {
                _allowClose = contentPane.AllowClose;
                _allowInDocumentHost = contentPane.AllowInDocumentHost;
                _allowFloatingOnly = contentPane.AllowFloatingOnly;
                _allowDockingInTabGroup = contentPane.AllowDockingInTabGroup;
                _allowDocking = contentPane.AllowDocking;
                _allowPinning = contentPane.AllowPinning;
                _isPinned = contentPane.IsPinned;
                _closeButtonVisibility = contentPane.CloseButtonVisibility;
                _pinButtonVisibility = contentPane.PinButtonVisibility;
                _windowPositionMenuVisibilty = contentPane.WindowPositionMenuVisibility;

                contentPane.AllowClose = false;
                contentPane.AllowInDocumentHost = false;
                contentPane.AllowFloatingOnly = false;
                contentPane.AllowDockingInTabGroup = false;
                contentPane.AllowDocking = false;
                contentPane.AllowPinning = false;
                contentPane.IsPinned = true;
                contentPane.CloseButtonVisibility = Visibility.Hidden;
                contentPane.PinButtonVisibility = Visibility.Hidden;
                contentPane.WindowPositionMenuVisibility = Visibility.Hidden;

                AllowUnpinning = false;
            }

            /// <summary>
            /// Only called after a pin-down, because the AllowUnpinning setter guards it, so the
            /// fields always hold captured values here.
            /// </summary>
            public void RestoreOldSettings(ContentPane contentPane)
            {
                contentPane.AllowClose = _allowClose;
                contentPane.AllowInDocumentHost = _allowInDocumentHost;
                contentPane.AllowFloatingOnly = _allowFloatingOnly;
                contentPane.AllowDockingInTabGroup = _allowDockingInTabGroup;
                contentPane.AllowDocking = _allowDocking;
                contentPane.AllowPinning = _allowPinning;
                contentPane.IsPinned = _isPinned;
                contentPane.CloseButtonVisibility = _closeButtonVisibility;
                contentPane.PinButtonVisibility = _pinButtonVisibility;
                contentPane.WindowPositionMenuVisibility = _windowPositionMenuVisibilty;

                AllowUnpinning = true;
            }
        }
        #endregion
        public event CancelEventHandler Closing;
        public event EventHandler Closed;
        /// <summary>
        /// The command goes through the Closing relay, so a subscriber or the pane itself can
        /// cancel it.
        /// </summary>
        public void Close()
        {
            _contentPane.ExecuteCommand(ContentPaneCommands.Close);
        }

        public void Activate()
        {
            _contentPane.Activate();
            BringIntoView();
        }

        public void BringIntoView()
        {
            _contentPane.BringIntoView();
        }

        /// <summary>
        /// A header that is not a string reads as null.
        /// </summary>
        public string DisplayName { get { return _contentPane.Header as string; }
            set { _contentPane.Header = value; }
        }
        public bool IsActiveDocument { get { return _contentPane.IsActiveDocument; } }

        public void Focus()
        {
            _contentPane.Focus();
        }

        /// <summary>
        /// Only the relays are removed; the pane stays open, and after this its close no longer
        /// raises this wrapper's events or reaps it.
        /// </summary>
        public void Dispose()
        {
            _contentPane.Closing -= _contentPane_Closing;
            _contentPane.Closed -= _contentPane_Closed;
        }

        public ContentPane MyContentPane {  get { return _contentPane; } }
    }
}
