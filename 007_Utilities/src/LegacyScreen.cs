using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Caliburn.Micro;
using Foundation.Interfaces;

namespace Utilities
{
    /// <summary>
    /// A WinForms form that the shell conducts like its other screens: activated and deactivated
    /// by its conductor, closed through it, its caption the screen's display name.
    /// </summary>
    public partial class LegacyScreen : Form, IScreen, IChild, IWindowViewModel
    {
        private bool _isActive;

        // The screen's own activation events stand apart from the form's Activated and Deactivate.
        private event EventHandler<ActivationEventArgs> ScreenActivated;

        private event EventHandler<DeactivationEventArgs> ScreenDeactivated;

        event EventHandler<ActivationEventArgs> IActivate.Activated
        {
            add { ScreenActivated += value; }
            remove { ScreenActivated -= value; }
        }

        event EventHandler<DeactivationEventArgs> IDeactivate.Deactivated
        {
            add { ScreenDeactivated += value; }
            remove { ScreenDeactivated -= value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public LegacyScreen()
        {
            IsNotifying = true;
        }

        [Browsable(false)]
        public object Parent { get; set; }

        /// <summary>
        /// Names of the context menu items this screen shows; null for all.
        /// </summary>
        [Browsable(false)]
        public List<string> SupportedMenuItems { get; set; }

        [Browsable(false)]
        public string DisplayName
        {
            get { return Text; }
            set
            {
                Text = value;
                NotifyOfPropertyChange("DisplayName");
            }
        }

        [Browsable(false)]
        public bool IsActive
        {
            get { return _isActive; }
            private set
            {
                _isActive = value;
                NotifyOfPropertyChange("IsActive");
            }
        }

        [Browsable(false)]
        public bool IsNotifying { get; set; }

        /// <summary>
        /// How the window manager first shows this form: by default a selected document pane.
        /// </summary>
        [Browsable(false)]
        public virtual DockManagerSettings DefaultDisplaySettings { get; set; } = new DockManagerSettings(true);

        /// <summary>
        /// The remote the window framework contacts for this form; none unless a subclass has one.
        /// </summary>
        [Browsable(false)]
        public virtual IWindowRemote Remote
        {
            get { return null; }
        }

        [Browsable(false)]
        public virtual DocumentOrderOptions DockOrder
        {
            get { return DocumentOrderOptions.DontCare; }
        }

        [Browsable(false)]
        public virtual bool ReplacesViewsOfSameOrder
        {
            get { return false; }
        }

        [Browsable(false)]
        public virtual IVenueElementKey AssociatedElementKey
        {
            get { return null; }
        }

        void IActivate.Activate()
        {
            if (IsActive)
            {
                return;
            }
            IsActive = true;
            OnActivate();
            ScreenActivated?.Invoke(this, new ActivationEventArgs());
        }

        void IDeactivate.Deactivate(bool close)
        {
            if (!IsActive && !close)
            {
                return;
            }
            IsActive = false;
            OnDeactivate(close);
            ScreenDeactivated?.Invoke(this, new DeactivationEventArgs { WasClosed = close });
            if (close && !IsDisposed)
            {
                Close();
            }
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate(bool close)
        {
        }

        public virtual void CanClose(Action<bool> callback)
        {
            callback(true);
        }

        /// <summary>
        /// Asks the conductor to close this screen; without one the form closes itself if it may.
        /// </summary>
        public void TryClose()
        {
            var conductor = Parent as IConductor;
            if (conductor != null)
            {
                conductor.DeactivateItem(this, true);
                return;
            }
            CanClose(canClose =>
            {
                if (canClose)
                {
                    Close();
                }
            });
        }

        public void NotifyOfPropertyChange(string propertyName)
        {
            if (IsNotifying)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public override void Refresh()
        {
            base.Refresh();
            NotifyOfPropertyChange(string.Empty);
        }
    }
}
