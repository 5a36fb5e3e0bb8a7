/*
 * Wires the WPF system window commands (close, maximize, minimize and restore) to one window, so
 * controls bound to those commands act on it. Setup stores the window and adds the four bindings,
 * and every handler then reads that stored window. So Setup must run before any command fires, and
 * no command may fire after Stop, which clears the bindings and drops the reference.
 */
using System.Windows;
using System.Windows.Input;

namespace PMShell
{
    public class CommandBindingHandlers
    {
        private Window _window;

        public void Setup(Window window)
        {
            _window = window;

            // Close gets no can-execute handler, so unlike the other three it is not gated by
            // ResizeMode.
            window.CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, OnCloseWindow));
            
            window.CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand, OnMaximizeWindow, OnCanResizeWindow));
            
            window.CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, OnMinimizeWindow, OnCanMinimizeWindow));
            
            window.CommandBindings.Add(new CommandBinding(SystemCommands.RestoreWindowCommand, OnRestoreWindow, OnCanResizeWindow));
        }

        public void Stop()
        {
            // Clear removes every command binding on the window, not only the four that Setup
            // added.
            _window.CommandBindings.Clear();
            _window = null;
        }

        /// <summary>
        /// Maximize and restore share this check: both are enabled only for CanResize or
        /// CanResizeWithGrip. So a window with ResizeMode.CanMinimize can be minimized but not
        /// maximized or restored.
        /// </summary>
        private void OnCanResizeWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _window.ResizeMode == ResizeMode.CanResize ||
                           _window.ResizeMode == ResizeMode.CanResizeWithGrip;
        }

        private void OnCanMinimizeWindow(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _window.ResizeMode != ResizeMode.NoResize;
        }

        private void OnCloseWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.CloseWindow(_window);
        }

        private void OnMaximizeWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MaximizeWindow(_window);
        }

        private void OnMinimizeWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(_window);
        }

        private void OnRestoreWindow(object target, ExecutedRoutedEventArgs e)
        {
            SystemCommands.RestoreWindow(_window);
        }
    }
}
