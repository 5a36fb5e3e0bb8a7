// Stand-in for Caliburn.Micro (outside library that no package registry serves), written from this program's calls:
// showing a view model in a window. The view is located and bound, wrapped in a window when it is not one, the
// settings are applied to the window's properties by name, and the window and the view model are kept in step:
// showing activates the model, closing the window asks the model (IGuardClose) and closes it, and a model closed
// on its own closes the window.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro
{
    /// <summary>
    /// Caliburn.Micro's window manager also has a method that shows a model in a popup, which this
    /// stub leaves out.
    /// </summary>
    public interface IWindowManager
    {
        bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null);
        void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }

    public class WindowManager : IWindowManager
    {
        public virtual bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            return CreateWindow(rootModel, true, context, settings).ShowDialog();
        }

        public virtual void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            CreateWindow(rootModel, false, context, settings).Show();
        }

        protected virtual Window CreateWindow(object rootModel, bool isDialog, object context, IDictionary<string, object> settings)
        {
            var view = ViewLocator.LocateForModel(rootModel, null, context);
            ViewModelBinder.Bind(rootModel, view, context);
            var window = EnsureWindow(rootModel, view, isDialog);

            if (rootModel is IHaveDisplayName && !ConventionManager.HasBinding(window, Window.TitleProperty))
                window.SetBinding(Window.TitleProperty, new Binding("DisplayName") { Mode = BindingMode.OneWay });

            if (settings != null)
            {
                foreach (var setting in settings)
                {
                    var property = window.GetType().GetProperty(setting.Key);
                    if (property != null)
                        property.SetValue(window, setting.Value, null);
                }
            }

            new WindowConductor(rootModel, window);
            return window;
        }

        protected virtual Window EnsureWindow(object model, object view, bool isDialog)
        {
            var window = view as Window;
            if (window != null)
            {
                var windowOwner = InferOwnerOf(window);
                if (windowOwner != null && isDialog)
                    window.Owner = windowOwner;
                return window;
            }

            window = new Window
            {
                Content = view,
                DataContext = model,
                SizeToContent = SizeToContent.WidthAndHeight
            };
            window.SetValue(View.IsGeneratedProperty, true);

            var owner = InferOwnerOf(window);
            if (owner != null)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                window.Owner = owner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            return window;
        }

        /// <summary>The active window of the application, else its shown main window; never the window itself.</summary>
        protected virtual Window InferOwnerOf(Window window)
        {
            var application = Application.Current;
            if (application == null)
                return null;
            var owner = application.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            if (owner == null && application.MainWindow != null && application.MainWindow.IsVisible)
                owner = application.MainWindow;
            return owner == window ? null : owner;
        }

        private class WindowConductor
        {
            private readonly object _model;
            private readonly Window _view;
            private bool _deactivatingFromView;
            private bool _deactivatingFromModel;
            private bool _closingApproved;

            public WindowConductor(object model, Window view)
            {
                _model = model;
                _view = view;

                var activate = model as IActivate;
                if (activate != null)
                    activate.Activate();

                var deactivate = model as IDeactivate;
                if (deactivate != null)
                {
                    view.Closed += Closed;
                    deactivate.Deactivated += Deactivated;
                }

                if (model is IGuardClose)
                    view.Closing += Closing;
            }

            private void Closed(object sender, EventArgs e)
            {
                _view.Closed -= Closed;
                _view.Closing -= Closing;
                if (_deactivatingFromModel)
                    return;

                var deactivate = (IDeactivate)_model;
                deactivate.Deactivated -= Deactivated;
                _deactivatingFromView = true;
                deactivate.Deactivate(true);
                _deactivatingFromView = false;
            }

            private void Deactivated(object sender, DeactivationEventArgs e)
            {
                if (!e.WasClosed)
                    return;
                ((IDeactivate)_model).Deactivated -= Deactivated;
                if (_deactivatingFromView)
                    return;

                _deactivatingFromModel = true;
                _closingApproved = true;
                _view.Close();
                _closingApproved = false;
                _deactivatingFromModel = false;
            }

            /// <summary>
            /// An answer given at once decides the close; otherwise the close is cancelled now and done again when
            /// the answer is yes.
            /// </summary>
            private void Closing(object sender, CancelEventArgs e)
            {
                if (e.Cancel)
                    return;
                if (_closingApproved)
                {
                    _closingApproved = false;
                    return;
                }

                var answeredLater = false;
                var answered = false;
                ((IGuardClose)_model).CanClose(canClose => Execute.OnUIThread(() =>
                {
                    if (answeredLater && canClose)
                    {
                        _closingApproved = true;
                        _view.Close();
                    }
                    else
                    {
                        e.Cancel = !canClose;
                    }
                    answered = true;
                }));

                if (answered)
                    return;
                answeredLater = true;
                e.Cancel = true;
            }
        }
    }
}
