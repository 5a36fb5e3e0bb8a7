/*
 * Switches the application's main WPF window in and out of full-screen mode, limited by the
 * current session's GUI function permissions. GoFullScreen hooks a window procedure on the main
 * window and then calls DoFullScreen(true). DoFullScreen runs each Handle step, which hides the
 * window frame, system menu, expanded ribbon, ribbon, auxiliary screens and navigation panes only
 * where the session denies that function. Each step saves the prior state in a nullable field so
 * the reverse call can restore it. GoNormalScreen restores that state and removes the hook, and
 * F11 toggles the mode through the hook. The class listens for permission changes on the current
 * session user, moves that subscription when a session change message arrives, and reapplies only
 * the affected step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Caliburn.Micro;
using ControlPanels;
using Foundation;
using Foundation.Interfaces;
using System.Runtime.InteropServices;
using Utilities;

namespace Venue
{
    public class RunVenueFullScreenOrganizer : IRunVenueFullScreenOrganizer, IDisposable, IHandle<ISessionChangedMessage>
    {
        /// <summary>
        /// Win32 message, style and command values used with the user32 calls and in WndProc.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100, WM_KEYUP = 0x0101, GWL_STYLE = -16, WS_SYSMENU = 0x80000, WM_SYSCOMMAND = 0x112;
        private const int SC_MOVE = 0xF010, SWP_SHOWWINDOW = 0x0040;

        readonly IStateMachine _stateMachine;
        readonly IWindowGovernor _windowGovernor;
        readonly IRibbonComposer _ribbonComposer;
        readonly IGrimReaper _reaper;
        readonly IEventAggregator _eventAggregator;
        ISession _currentSession;
        ISessionUser _sessionUser;
        /// <summary>
        /// Navigation view models hidden by HandleNavigation, which are shown again when navigation
        /// is restored.
        /// </summary>
        HashSet<IWindowViewModel> _navigationWindows;
        /// <summary>
        /// Auxiliary view models hidden by HandleToolbox. A window is removed from this set when it
        /// is closed while hidden, or when it was not visible to begin with.
        /// </summary>
        HashSet<IWindowViewModel> _hiddenWindows = new HashSet<IWindowViewModel>();
        /// <summary>
        /// When not null, auxiliary screens are being hidden, and IsScreenAllowed refuses windows
        /// of this type.
        /// </summary>
        Type _windowTypesToHide;
        Window _mainWindow;
        /// <summary>
        /// The pre* fields hold state saved on entering full screen, where null means there is
        /// nothing to restore.
        /// </summary>
        bool? _preIsRibbonMinimized;
        Visibility? _preAppMenuVisibility;
        /// <summary>
        /// _isFullScreenInitialized records that the WndProc hook is installed, and
        /// _isInFullScreenMode records whether full-screen changes are currently applied.
        /// </summary>
        bool _isFullScreenInitialized, _isInFullScreenMode;
        WindowInteropHelper _helper;
        /// <summary>
        /// A zero handle passed as the insert-after value puts the window at the top of the Z
        /// order.
        /// </summary>
        nint HWND_TOP = IntPtr.Zero;
        WindowState? _preWindowState;
        WindowStyle? _preWindowStyle;
        Rect? _preBounds;
        bool? _preAllowMinimized;
        /// <summary>
        /// Records that this class removed the system menu style bit, so the bit is added back only
        /// when this class removed it and is removed only once.
        /// </summary>
        private bool _controlBoxRemoved;


        public RunVenueFullScreenOrganizer(
            IStateMachine stateMachine,
            IGrimReaper reaper,
            IWindowGovernor windowGovernor,
            IRibbonComposer ribbonComposer,
            IEventAggregator eventAggregator)
        {
            // Every dependency is required, and the constructor fails before subscribing anything
            // if one is null.
            if (stateMachine == null || reaper == null || windowGovernor == null || ribbonComposer == null || eventAggregator == null)
            {
                throw new ArgumentNullException("RunVenueFullScreenOrganizer constructor");
            }

            _currentSession = AccessControlProvider.Manager.CurrentSessionAccessor;
            _stateMachine = stateMachine;
            _reaper = reaper;
            _windowGovernor = windowGovernor;
            _ribbonComposer = ribbonComposer;
            _eventAggregator = eventAggregator;

            _sessionUser = AccessControlProvider.Manager.CurrentSessionAccessor.CurrentUser;
            _sessionUser.GuiFunctionAccessChanged += GuiFunctionAccessChanged;

            _eventAggregator.Subscribe(this);
        }

        /// <summary>
        /// Undoes both subscriptions made in the constructor, but only while a session user is
        /// held.
        /// </summary>
        public void Dispose()
        {
            if (_sessionUser != null)
            {
                _sessionUser.GuiFunctionAccessChanged -= GuiFunctionAccessChanged;
                _eventAggregator.Unsubscribe(this);
            }
        }

        /// <summary>
        /// Moves the permission-change subscription from the previous session user to the new one,
        /// so changes for the old user no longer affect the window.
        /// </summary>
        public void Handle(ISessionChangedMessage message)
        {
            if (_sessionUser != null)
            {
                _sessionUser.GuiFunctionAccessChanged -= GuiFunctionAccessChanged;
            }

            _currentSession = AccessControlProvider.Manager.CurrentSessionAccessor;
            _sessionUser = AccessControlProvider.Manager.CurrentSessionAccessor.CurrentUser;
            _sessionUser.GuiFunctionAccessChanged += GuiFunctionAccessChanged;
        }

        /// <summary>
        /// Does nothing when the session may not enter full screen. Otherwise it clears the saved
        /// ribbon, menu and window fields, installs the hook before DoFullScreen, and marks the
        /// hook as installed.
        /// </summary>
        public void GoFullScreen()
        {
            if (!_currentSession.IsAllowedGuiFunction(GuiFunctionIndexes.EnterFullScreenMode))
            {
                return;
            }

            _preAppMenuVisibility = null;
            _preIsRibbonMinimized = null;
            _preWindowState = null;
            _preWindowStyle = null;

            HookCallBackHwndMethod(true);
            _isFullScreenInitialized = true;
            DoFullScreen(true);
        }

        /// <summary>
        /// Restores the window only if full-screen changes are applied and removes the hook only if
        /// it was installed, so calling this twice, or without GoFullScreen first, is harmless.
        /// </summary>
        public void GoNormalScreen()
        {
            if (_isInFullScreenMode)
            {
                DoFullScreen(false);
            }

            if (_isFullScreenInitialized)
            {
                HookCallBackHwndMethod(false);
            }

            _windowTypesToHide = null;
            _hiddenWindows?.Clear();

            _isFullScreenInitialized = false;
        }

        /// <summary>
        /// Lets other code ask whether a screen, or the window behind a remote, may be shown.
        /// Everything is allowed unless auxiliary screens are being hidden, the state machine is in
        /// Online.Started mode and the control panel function is denied.
        /// </summary>
        public bool IsScreenAllowed(object screenOrRemote)
        {
            if (_windowTypesToHide == null || !_stateMachine.IsInMode(Foundation.Online.Started) || _currentSession.IsAllowedGuiFunction(GuiFunctionIndexes.TurnOnControlPanel))
            {
                return true;
            }

            var remote = screenOrRemote as IWindowRemote;
            var window = screenOrRemote as IWindowViewModel;

            if (remote != null)
            {
                // A remote is resolved to the view model of the first window pane that uses it. A
                // remote with no pane is allowed.
                var windowPane = _windowGovernor.FindFirst(w => w.Remote == remote);
                if (windowPane != null)
                {
                    window = windowPane.ViewModel;
                }
            }

            if (window != null)
            {
                // Navigation windows are checked first, so they follow the navigation pane
                // permission even if they also match the hidden type.
                if (typeof(INavigationElement).IsAssignableFrom(window.GetType()))
                {
                    return _currentSession.IsAllowedGuiFunction(GuiFunctionIndexes.EnterNavigationPane);
                }

                if (_windowTypesToHide != null && _windowTypesToHide.IsAssignableFrom(window.GetType()))
                {
                    return false;
                }
            }

            return true;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(nint hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(nint hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        private static extern void SetWindowPos(nint hwnd, nint hwndInsertAfter, int X, int Y, int width, int height, uint flags);

        /// <summary>
        /// Reacts only while the state machine is in Online.Started mode. A change to the
        /// full-screen permission enters or leaves full screen. Other permission changes matter
        /// only while in full screen, and then only the step for that function runs, with hide set
        /// to the opposite of the new access.
        /// </summary>
        private void GuiFunctionAccessChanged(object sender, IGuiFunctionAccessChangedMessage e)
        {
            if (!_stateMachine.IsInMode(Foundation.Online.Started))
            {
                return;
            }

            var access = _currentSession.IsAllowedGuiFunction(e.GuiFunction);

            // Granting the permission enters full screen only if the hook is not yet installed,
            // which avoids a second hook.
            if (e.GuiFunction == GuiFunctionIndexes.EnterFullScreenMode)
            {
                if (!access)
                {
                    GoNormalScreen();
                }
                else if (!_isFullScreenInitialized)
                {
                    GoFullScreen();
                }

                return;
            }

            if (!_isInFullScreenMode)
            {
                return;
            }

            switch (e.GuiFunction)
            {
                case GuiFunctionIndexes.MaximizeWindow:
                    // The frame step runs first. The system menu bit is then put back and removed
                    // again only if ShowControlBox is still denied, so the control box state is
                    // applied again after the frame style changes.
                    HandleWindowFrame(!access);
                    HandleAddControlBox(false);
                    HandleAddControlBox(!_currentSession.IsAllowedGuiFunction(GuiFunctionIndexes.ShowControlBox));
                    break;
                case GuiFunctionIndexes.ShowControlBox:
                    HandleAddControlBox(!access);
                    break;
                case GuiFunctionIndexes.ApplicationMenu:
                    // The ribbon expand state is reapplied from its own permission before the
                    // ribbon's visibility changes.
                    HandleRibbonExpand(!_currentSession.IsAllowedGuiFunction(GuiFunctionIndexes.DisplayRibbonExpanded));
                    HandleRibbon(!access);
                    break;
                case GuiFunctionIndexes.DisplayRibbonExpanded:
                    HandleRibbonExpand(!access);
                    break;
                case GuiFunctionIndexes.EnterNavigationPane:
                    HandleNavigation(!access);
                    break;
                case GuiFunctionIndexes.TurnOnControlPanel:
                    HandleToolbox(!access);
                    break;
            }
        }

        /// <summary>
        /// Runs all six Handle steps with the same flag. Each step changes something only where its
        /// permission is denied on entry, or where it saved state on exit. The window sizing part
        /// runs only after HookCallBackHwndMethod has captured the main window.
        /// </summary>
        private void DoFullScreen(bool goFullscreen)
        {
            HandleWindowFrame(goFullscreen);
            HandleAddControlBox(goFullscreen);
            HandleRibbonExpand(goFullscreen);
            HandleRibbon(goFullscreen);
            HandleToolbox(goFullscreen);
            HandleNavigation(goFullscreen);

            if (_mainWindow != null)
            {
                if (_helper == null)
                {
                    _helper = new WindowInteropHelper(_mainWindow);
                }
                WindowWrapper.SetPrimaryGUIThreadHWnd(_helper.Handle);

                var lHwnd = _helper.Handle;

                if (goFullscreen)
                {
                    // Saves AllowMinimize, the window state and the restore bounds before
                    // maximizing, then sizes the window to cover the whole screen it is on.
                    _preAllowMinimized = _ribbonComposer.Ribbon.AllowMinimize;
                    _ribbonComposer.Ribbon.AllowMinimize = false;
                    _preWindowState = _mainWindow.WindowState;
                    _preBounds = _mainWindow.RestoreBounds;

                    _mainWindow.WindowState = WindowState.Maximized;

                    var lScreen = System.Windows.Forms.Screen.FromHandle(lHwnd);

                    SetWindowPos(lHwnd, HWND_TOP, lScreen.Bounds.Left, lScreen.Bounds.Top, lScreen.Bounds.Width, lScreen.Bounds.Height, SWP_SHOWWINDOW);
                }
                else
                {
                    if (_preAllowMinimized != null)
                    {
                        _ribbonComposer.Ribbon.AllowMinimize = _preAllowMinimized.Value;
                        _preAllowMinimized = null;
                    }

                    // The window state and bounds are restored only while ShowControlBox is
                    // denied. Otherwise they stay saved and the window keeps its current state.
                    // For example, a saved Normal state with bounds at 100,100 sized 800 by 600
                    // puts the window back there.
                    if (_preWindowState != null && !_currentSession.IsAllowedGuiFunction(GuiFunctionIndexes.ShowControlBox))
                    {
                        _mainWindow.WindowState = _preWindowState.Value;
                        if (_preWindowState.Value == WindowState.Normal && _preBounds != null)
                        {
                            // Restore the bounds
                            _mainWindow.Left = _preBounds.Value.Left;
                            _mainWindow.Top = _preBounds.Value.Top;
                            _mainWindow.Width = _preBounds.Value.Width;
                            _mainWindow.Height = _preBounds.Value.Height;
                        }

                        _preWindowState = null;
                        _preBounds = null;

                    }
                }
            }

            _isInFullScreenMode = goFullscreen;
        }

        /// <summary>
        /// Hides or restores navigation panes, but hides them only when the EnterNavigationPane
        /// function is denied.
        /// </summary>
        private void HandleNavigation(bool hide)
        {
            if (hide)
            {
                if (!_currentSession.IsAllowedGuiFunction(GuiFunctionIndexes.EnterNavigationPane))
                {
                    // Each call replaces the set with the navigation windows found now.
                    _navigationWindows = _windowGovernor.FindAllWindowViewModels(
                        window => typeof(INavigationElement).IsAssignableFrom(window.GetType()));

                    // Loops over a copied list because the loop removes items from the set.
                    // Windows that are not visible are dropped so they are not shown on restore.
                    foreach (var window in _navigationWindows.ToList())
                    {
                        var windowPane = _windowGovernor.Find(window);
                        if (windowPane.Visibility == System.Windows.Visibility.Visible)
                        {
                            _windowGovernor.Hide(window);
                            // When a hidden window is closed, the reaper callback removes it from
                            // the set, so restore does not show it again.
                            _reaper.SubscribeForFuneralInvitation(window, w => _navigationWindows.Remove(w as IWindowViewModel));
                        }
                        else
                        {
                            _navigationWindows.Remove(window);
                        }
                    }
                }
            }
            else
            {
                if (_navigationWindows != null)
                {
                    foreach (var window in _navigationWindows)
                    {
                        // Shows each window again using its default display settings, with false
                        // as the first setting.
                        var navigationWindowSettings = new DockManagerSettings(
                            false,
                            window.DefaultDisplaySettings.InitialLocation,
                            window.DefaultDisplaySettings.ShouldDisplayHeader,
                            window.DefaultDisplaySettings.AllowClose,
                            window.DefaultDisplaySettings.AllowDocking,
                            window.DefaultDisplaySettings.AllowFloating,
                            window.DefaultDisplaySettings.AllowInDocumentHost,
                            window.DefaultDisplaySettings.KeepInContentPaneEvenIfFloatingWinform,
                            window.DefaultDisplaySettings.DefaultFloatingSize);

                        _windowGovernor.Show(window, navigationWindowSettings, null);
                    }

                    _navigationWindows.Clear();
                }
            }
        }

        /// <summary>
        /// Hides or restores auxiliary screens. It marks them for hiding when the control panel
        /// function is denied, and also hides them if a hidden type was already set earlier.
        /// </summary>
        private void HandleToolbox(bool hide)
        {
            if (hide)
            {
                if (!_currentSession.IsAllowedGuiFunction(GuiFunctionIndexes.TurnOnControlPanel))
                {
                    _windowTypesToHide = typeof(Foundation.Interfaces.IAuxiliaryScreen);
                }

                if (_windowTypesToHide != null)
                {
                    _hiddenWindows = _windowGovernor.FindAllWindowViewModels(
                        window =>
                        {
                            // Navigation elements are left to HandleNavigation, so only
                            // non-navigation windows of the hidden type are collected.
                            var windowType = window.GetType();
                            if (typeof(INavigationElement).IsAssignableFrom(windowType))
                            {
                                return false;
                            }

                            if (_windowTypesToHide.IsAssignableFrom(windowType))
                            {
                                return true;
                            }

                            return false;
                        });


                    // Uses the same pattern as navigation: visible windows are hidden and removed
                    // from the set when they close, and hidden ones are dropped from the set.
                    foreach (var window in _hiddenWindows.ToList())
                    {
                        var windowPane = _windowGovernor.Find(window);
                        if (windowPane.Visibility == System.Windows.Visibility.Visible)
                        {
                            _windowGovernor.Hide(window);
                            _reaper.SubscribeForFuneralInvitation(window, w => _hiddenWindows.Remove(w as IWindowViewModel));
                        }
                        else
                        {
                            _hiddenWindows.Remove(window);
                        }
                    }
                }

                return;
            }
            else
            {
                if (_hiddenWindows != null)
                {
                    foreach (var window in _hiddenWindows)
                    {
                        var manualWindowSettings = new DockManagerSettings(
                            false,
                            window.DefaultDisplaySettings.InitialLocation,
                            window.DefaultDisplaySettings.ShouldDisplayHeader,
                            window.DefaultDisplaySettings.AllowClose,
                            window.DefaultDisplaySettings.AllowDocking,
                            window.DefaultDisplaySettings.AllowFloating,
                            window.DefaultDisplaySettings.AllowInDocumentHost,
                            window.DefaultDisplaySettings.KeepInContentPaneEvenIfFloatingWinform,
                            window.DefaultDisplaySettings.DefaultFloatingSize);

                        _windowGovernor.Show(window, manualWindowSettings, null);
                    }

                    // Clearing the hidden type lets IsScreenAllowed return true for every screen
                    // again.
                    _hiddenWindows.Clear();
                    _windowTypesToHide = null;
                }
            }
        }

        /// <summary>
        /// Collapses the ribbon only when the application menu function is denied, saving its
        /// visibility. It restores the ribbon only if a visibility was saved.
        /// </summary>
        private void HandleRibbon(bool hide)
        {
            if (hide)
            {
                if (!_currentSession.IsAllowedGuiFunction(GuiFunctionIndexes.ApplicationMenu))
                {
                    _preAppMenuVisibility = _ribbonComposer.Ribbon.Visibility;
                    _ribbonComposer.Ribbon.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                if (_preAppMenuVisibility != null)
                {
                    _ribbonComposer.Ribbon.Visibility = _preAppMenuVisibility.Value;
                    _preAppMenuVisibility = null;
                }
            }
        }

        /// <summary>
        /// On entry it moves the ribbon to match the DisplayRibbonExpanded permission and saves the
        /// prior minimized state only when it changes it. For example, a minimized ribbon with the
        /// permission granted saves true and then expands, and on exit it is minimized again.
        /// </summary>
        private void HandleRibbonExpand(bool goFullScreen)
        {
            if (goFullScreen)
            {
                if (!_currentSession.IsAllowedGuiFunction(GuiFunctionIndexes.DisplayRibbonExpanded) && !_ribbonComposer.Ribbon.IsMinimized)
                {
                    _preIsRibbonMinimized = _ribbonComposer.Ribbon.IsMinimized;
                    _ribbonComposer.Ribbon.IsMinimized = true;
                }
                else if (_currentSession.IsAllowedGuiFunction(GuiFunctionIndexes.DisplayRibbonExpanded) && _ribbonComposer.Ribbon.IsMinimized)
                {
                    _preIsRibbonMinimized = _ribbonComposer.Ribbon.IsMinimized;
                    _ribbonComposer.Ribbon.IsMinimized = false;
                }
            }
            else
            {
                if (_preIsRibbonMinimized != null)
                {
                    _ribbonComposer.Ribbon.IsMinimized = _preIsRibbonMinimized.Value;
                    _preIsRibbonMinimized = null;
                }
                else if (_currentSession.IsAllowedGuiFunction(GuiFunctionIndexes.DisplayRibbonExpanded) && _ribbonComposer.Ribbon.IsMinimized)
                {
                    _ribbonComposer.Ribbon.IsMinimized = false;
                }
            }
        }

        /// <summary>
        /// Removing the window style hides the title bar and border, and this happens only when the
        /// MaximizeWindow function is denied.
        /// </summary>
        private void HandleWindowFrame(bool hide)
        {
            if (_mainWindow != null)
            {
                if (hide)
                {
                    if (!_currentSession.IsAllowedGuiFunction(GuiFunctionIndexes.MaximizeWindow))
                    {
                        _preWindowStyle = _mainWindow.WindowStyle;
                        _mainWindow.WindowStyle = WindowStyle.None;
                    }
                }
                else
                {
                    if (_preWindowStyle != null)
                    {
                        _mainWindow.WindowStyle = _preWindowStyle.Value;
                        _preWindowStyle = null;
                    }
                }
            }
        }

        /// <summary>
        /// Works on the native window style because the WPF Window exposes no property for the
        /// system menu. It registers the handle with WindowWrapper before using it.
        /// </summary>
        private void HandleAddControlBox(bool hide)
        {
            if (_mainWindow != null)
            {
                if (_helper == null)
                {
                    _helper = new WindowInteropHelper(_mainWindow);
                }
                WindowWrapper.SetPrimaryGUIThreadHWnd(_helper.Handle);

                var lHwnd = _helper.Handle;

                if (hide)
                {
                    if (!_currentSession.IsAllowedGuiFunction(GuiFunctionIndexes.ShowControlBox) && !_controlBoxRemoved)
                    {
                        // Clears only the WS_SYSMENU bit and keeps the other style bits.
                        SetWindowLong(lHwnd, GWL_STYLE, GetWindowLong(lHwnd, GWL_STYLE) & ~WS_SYSMENU);
                        _controlBoxRemoved = true;
                    }
                }
                else
                {
                    if (_controlBoxRemoved)
                    {
                        var lCurrentStyle = GetWindowLong(lHwnd, GWL_STYLE);
                        SetWindowLong(_helper.Handle, GWL_STYLE, lCurrentStyle | WS_SYSMENU);
                        _controlBoxRemoved = false;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the main window again on each call, but creates the interop helper only the first
        /// time. Adding and removing use the same WndProc delegate target, so removal finds the
        /// hook that was added.
        /// </summary>
        private void HookCallBackHwndMethod(bool isHook)
        {
            _mainWindow = Application.Current.MainWindow;
            if (_mainWindow != null)
            {
                if (_helper == null)
                {
                    _helper = new WindowInteropHelper(_mainWindow);
                }
                var source = HwndSource.FromHwnd(_helper.Handle);

                if (isHook)
                {
                    source.AddHook(WndProc);
                }
                else
                {
                    source.RemoveHook(WndProc);
                }
            }
        }

        /// <summary>
        /// Always returns zero, and the handled flag alone decides whether WPF passes a message on.
        /// </summary>
        private nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_KEYDOWN:
                    {
                        // The virtual key code is in the low 16 bits of wParam. F11 toggles the
                        // applied full-screen changes without installing or removing the hook.
                        var key = (System.Windows.Forms.Keys)(((int)wParam) & 0xFFFF);
                        if (key == System.Windows.Forms.Keys.F11)
                        {
                            DoFullScreen(!_isInFullScreenMode);
                        }
                    }
                    break;
                case WM_SYSCOMMAND:
                    {
                        // The low four bits of a system command value are masked off before it is
                        // compared with SC_MOVE.
                        var command = ((IntPtr)wParam).ToInt32() & 0xfff0;
                        if (_isInFullScreenMode && !_currentSession.IsAllowedGuiFunction(GuiFunctionIndexes.ShowControlBox) && command == SC_MOVE)
                        {
                            // Swallows the move command, so the window cannot be dragged while in
                            // full screen with ShowControlBox denied.
                            handled = true;
                        }
                    }
                    break;
            }
            return IntPtr.Zero;
        }
    }
}
