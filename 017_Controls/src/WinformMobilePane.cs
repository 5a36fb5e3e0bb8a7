/*
 * Wraps a legacy WinForms form so it can be shown either inside a docking content pane, through a
 * WinForms host, or as its own top-level window. It switches between the two when
 * IsHostedInContentPane is set. Moving into the pane saves the form's border, sizing, position and
 * topmost settings and strips them for embedding; moving out restores them. The form's closing
 * events are passed on as Closing and Closed, and the wrapper is registered with the reaper at
 * construction and handed back to it after Closed fires. A new instance starts Uninitialized, so
 * IsHostedInContentPane reads false until the first transition.
 */
using System;
using Foundation.Interfaces;
using System.ComponentModel;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Utilities;
using System.Windows;
using System.Drawing;
using Caliburn.Micro;

namespace Controls
{
    public class WinformMobilePane : IWinformMobilePane, IMobilePane, IHaveDisplayName, IUtilizeContentPane, IDisposable
    {
        /// <summary>
        /// Uninitialized is the state before any transition. It counts as not hosted, and setting
        /// IsHostedInContentPane to either value moves out of it.
        /// </summary>
        private enum DisplayStates
        {
            Uninitialized,
            HostedInContentPane,
            DisplayingNaked,
        }

        /// <summary>
        /// Holds a snapshot of the form settings that embedding changes. It is taken just before
        /// hosting, so a later switch back to a top-level window can put them back.
        /// </summary>
        private class TemporarySettingsCache
        {
            FormBorderStyle FormBorderStyle;
            AutoSizeMode AutoSizeMode;
            AutoScaleMode AutoScaleMode;
            bool AutoSize;
            int Height;
            int Width;
            System.Drawing.Point Location;
            bool TopMost;

            public TemporarySettingsCache(Form form)
            {
                FormBorderStyle = form.FormBorderStyle;
                AutoSizeMode = form.AutoSizeMode;
                AutoScaleMode = form.AutoScaleMode;
                AutoSize = form.AutoSize;
                Height = form.Height;
                Width = form.Width;
                Location = form.Location;
                TopMost = form.TopMost;
            }

            public void RestoreSettingsToForm(Form form)
            {
                form.FormBorderStyle = FormBorderStyle;
                form.AutoSizeMode = AutoSizeMode;
                form.AutoScaleMode = AutoScaleMode;
                form.AutoSize = AutoSize;
                form.Height = Height;
                form.Width = Width;
                form.Location = Location;
                form.TopMost = TopMost;
            }
        }

        IGrimReaper _reaper;
        LegacyScreen _innerForm;
        WindowsFormsHostEx _host;
        ContentPane _outerPane;
        DisplayStates _displayState;
        /// <summary>
        /// Set when the dock pane raises Closing. Activate then reattaches the pane's events before
        /// activating it again.
        /// </summary>
        bool _outerPaneClosed;
        TemporarySettingsCache _temporarySettingsCache;

        public WinformMobilePane(LegacyScreen innerWinForm, ContentPane outerContentPane, IGrimReaper reaper)
        {
            _reaper = reaper;

            //the wrapped content    
            _innerForm = innerWinForm;

            //host the form
            _host = new WindowsFormsHostEx();

            //the outer container for the wrapped content
            _outerPane = outerContentPane;
            // The host becomes the pane's content right away. The form only becomes the host's
            // child in TransitionToUsingContentPane.
            _outerPane.Content = _host;

            //event handlers
            _innerForm.FormClosing += _innerForm_FormClosing;
            _innerForm.FormClosed += _innerForm_FormClosed;
            _innerForm.Disposed += _innerForm_Disposed;
            _outerPane.Closing += _outerPane_Closing;

            //register for reaping.
            _reaper.EnsureEventualDoom(this);
        }

        void _outerPane_Closing(object sender, PaneClosingEventArgs e)
        {
            _outerPaneClosed = true;
        }

        void _innerForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            NotifyOfClose(sender, e);
        }

        /// <summary>
        /// Shared by FormClosed and Disposed. It unsubscribes both handlers first, so it runs once
        /// per form even when a close is followed by disposal. It then detaches the form from the
        /// host, raises Closed and hands this wrapper to the reaper.
        /// </summary>
        private void NotifyOfClose(object sender, EventArgs e)
        {
            _innerForm.FormClosed -= _innerForm_FormClosed;
            _innerForm.Disposed -= _innerForm_Disposed;
            _host.Child = null;

            if (Closed != null)
            {
                Closed(sender, e);
            }

            _reaper.Reap(this);
        }

        void _innerForm_Disposed(object sender, EventArgs e)
        {
            NotifyOfClose(sender, e);
        }

        void _innerForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (Closing != null)
            {
                Closing(sender, e);
            }
        }

        public event CancelEventHandler Closing;
        public event EventHandler Closed;

        public IWindowViewModel ViewModel
        {
            get { return _innerForm; }
        }

        public PaneLocation PaneLocation
        {
            get
            {
                // A form that is not hosted, including in the Uninitialized state, is reported as
                // floating.
                if (IsHostedInContentPane == false)
                {
                    //Floating
                    return PaneLocation.Floating;
                }
                return _outerPane.PaneLocation;
            }
        }

        private void TransitionToNakedForm()
        {
            // The form is shown as its own window only if the pane was visible, so a hidden pane
            // stays hidden after the switch.
            var hidingOuter = (_outerPane.Visibility == Visibility.Visible);
            _outerPane.Visibility = Visibility.Collapsed;
            _host.Child = null;
            // The cache is null if the form was never hosted, as on the first transition out of
            // Uninitialized, and then there is nothing to restore.
            if (_temporarySettingsCache != null)
            {
                _temporarySettingsCache.RestoreSettingsToForm(_innerForm);
            }

            SetControlPanelSpecificProperties(true);

            // TopLevel must be true again before Show, because hosting set it to false.
            _innerForm.TopLevel = true;

            if (hidingOuter)
            {
                _innerForm.Show(new WindowWrapper());
            }

            _displayState = DisplayStates.DisplayingNaked;
        }

        private void TransitionToUsingContentPane()
        {
            // This is read before Hide below, so the pane becomes visible only if the form was
            // visible as a window.
            var hidingInner = _innerForm.Visible;
            // Taken before the lines below change the border and sizing, so the cache holds the
            // window settings.
            _temporarySettingsCache = new TemporarySettingsCache(_innerForm);

            _innerForm.Hide();
            // The form must not be top-level before it can be set as the host's child.
            _innerForm.TopLevel = false;
            _innerForm.FormBorderStyle = FormBorderStyle.None;
            _innerForm.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            _innerForm.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            _innerForm.AutoSize = true;

            SetControlPanelSpecificProperties(false);

            _host.Child = _innerForm;

            if (hidingInner)
            {
                _outerPane.Visibility = Visibility.Visible;
            }

            _displayState = DisplayStates.HostedInContentPane;
        }

        /// <summary>
        /// Tells a form implementing either interface whether it now floats. A form implementing
        /// neither is left as is.
        /// </summary>
        private void SetControlPanelSpecificProperties(bool isFloating)
        {
            var baseForm = _innerForm as IHProFormBase;
            if (baseForm != null)
            {
                baseForm.SetIsFloating(isFloating);
            }

            var legacyProductForm = _innerForm as ILegacyProductForm;
            if (legacyProductForm != null)
            {
                legacyProductForm.AdjustProductMenu(isFloating);
            }
            
        }

        public Visibility Visibility
        {
            get 
            {
                // When hosted, the pane's visibility is reported. Otherwise the form's Visible
                // flag maps to Visible or Collapsed, never Hidden.
                if (IsHostedInContentPane)
                {
                    return _outerPane.Visibility;
                }
                else
                {
                    if (_innerForm.Visible == false)
                    {
                        return Visibility.Collapsed;
                    }
                    return Visibility.Visible;
                }
            }

            set 
            { 
                switch (value)
                {
                    case Visibility.Visible:
                        _innerForm.Visible = true;
                        break;
                    case Visibility.Collapsed:
                    case Visibility.Hidden:
                        _innerForm.Visible = false;
                        break;
                }

                // The form is shown or hidden in both states; the pane only follows while hosted.
                if (IsHostedInContentPane)
                {
                    _outerPane.Visibility = value;
                }
            }
        }

        public void Close()
        {
            // The pane close command is sent in both states. A floating form also needs its own
            // Close.
            _outerPane.ExecuteCommand(Infragistics.Windows.DockManager.ContentPaneCommands.Close);

            if (IsHostedInContentPane == false)
            {
                _innerForm.Close();
            }
        }

        public void Activate()
        {
            if (IsHostedInContentPane)
            {
                if (_outerPaneClosed)
                {
                    XamDockAwareWindowManager.AttachEventsToContentPane(_outerPane);
                }
                // Stores whether activation failed, so a failed Activate is handled like a closed
                // pane on the next call.
                _outerPaneClosed = !_outerPane.Activate();
            }
            else
            {
                // A minimized window is restored before it is activated and brought to front.
                if (_innerForm.WindowState == FormWindowState.Minimized)
                {
                    _innerForm.WindowState = FormWindowState.Normal;
                }
                _innerForm.Activate();
                _innerForm.BringToFront();
            }
                
        }

        public string DisplayName
        {
            get
            {
                // Forwarded to the form when it implements IHaveDisplayName. Otherwise the getter
                // returns an empty string and the setter does nothing.
                var nameable = _innerForm as IHaveDisplayName;
                if (nameable != null)
                {
                    return nameable.DisplayName;
                }
                return string.Empty;
            }
            set
            {
                var nameable = _innerForm as IHaveDisplayName;
                if (nameable != null)
                {
                    nameable.DisplayName = value;
                }
            }
        }

        public void Dispose()
        {
            // Removes only the two handlers that NotifyOfClose leaves; it unsubscribes FormClosed
            // and Disposed itself.
            _innerForm.FormClosing -= _innerForm_FormClosing;
            _outerPane.Closing -= _outerPane_Closing;
        }

        public bool IsHostedInContentPane
        {
            get
            {
                return (_displayState == DisplayStates.HostedInContentPane);
            }
            set
            {
                // Setting the current state again does nothing. For example, setting true while
                // already hosted skips the transition.
                if ((value == true) && (_displayState != DisplayStates.HostedInContentPane))
                {
                    //Transitioning to dock pane
                    TransitionToUsingContentPane();
                }
                else if ((value == false) && (_displayState != DisplayStates.DisplayingNaked))
                {
                    //Transition to floating win
                    TransitionToNakedForm();
                }
            }
        }

        public void Focus()
        {
            _innerForm.Focus();
        }

        public ContentPane MyContentPane
        {
            get
            {
                return _outerPane;
            }
        }
    }
}
