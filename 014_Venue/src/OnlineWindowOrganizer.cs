/*
 * Hides and restores window view models around a workflow mode change. HideOnlineWindows collects
 * each window whose type matches no exempt interface, hides the visible ones and records them in
 * the hidden set. A callback registered with the reaper takes windows out of that set when
 * invoked. ShowOnlineWindows reshows recorded windows but defers busy ones, retrying them one
 * second later through a one-shot dispatcher timer. While in Offline mode, windows marked
 * ICannotBeShownInOnlineMode stay recorded rather than shown.
 */
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Foundation.Interfaces;


namespace Venue
{
    public class OnlineWindowOrganizer : IOnlineWindowOrganizer
    {
        /// <summary>
        /// Interface types matched with IsAssignableFrom, so any window implementing one of them is
        /// never hidden.
        /// </summary>
        private List<Type> _windowTypesNotToHide = new List<Type>();
        /// <summary>
        /// Windows currently hidden by this class; IsWindowBeingHidden answers from it.
        /// </summary>
        private HashSet<IWindowViewModel> _hiddenWindows = new HashSet<IWindowViewModel>();
        /// <summary>
        /// Windows skipped by ShowOnlineWindows because they reported IsBusy, held until the timer
        /// tick.
        /// </summary>
        private List<IWindowViewModel> _busyWindows = new List<IWindowViewModel>();
        private IWindowGovernor _windowGovernor;
        private IGrimReaper _reaper;
        private IStateMachine _stateMachine;

        /// <summary>
        /// Null whenever no retry is pending; StartBusyTimer relies on that to run a single timer.
        /// </summary>
        private DispatcherTimer _busyTimer;



        public OnlineWindowOrganizer(IWindowGovernor windowGovernor, IGrimReaper reaper, IStateMachine stateMachine)
        {
            if (windowGovernor == null || reaper == null || stateMachine == null)
            {
                throw new ArgumentNullException("OnlineWindowOrganizer constructor");
            }

            _windowGovernor = windowGovernor;
            _reaper = reaper;
            _stateMachine = stateMachine;

            CreateWindowList();
        }

        private void CreateWindowList()
        {
            _windowTypesNotToHide.Add(typeof(INavigationElement));
            _windowTypesNotToHide.Add(typeof(IPropertiesGrid));
            _windowTypesNotToHide.Add(typeof (IExplorer));
            _windowTypesNotToHide.Add(typeof(IVenueViewModel));
            _windowTypesNotToHide.Add(typeof(IEventLog));
            _windowTypesNotToHide.Add(typeof(IBuildingCanvasViewModel));
        }

        public void HideOnlineWindows()
        {
            // Assignment replaces the whole set, so windows recorded by earlier calls but not
            // returned by this search are no longer tracked. A window implementing IEventLog, for
            // example, makes the predicate return false and is left alone.
            _hiddenWindows = _windowGovernor.FindAllWindowViewModels(window =>
            {
                foreach (Type t in _windowTypesNotToHide)
                {
                    if (t.IsAssignableFrom(window.GetType()))
                    {
                        return false;
                    }
                }

                return true;
            });

            // Iterates a copy because HideWindowAlreadyOnList can remove entries, and changing a
            // HashSet during enumeration throws.
            foreach (var window in _hiddenWindows.ToList())
            {
                var windowView = _windowGovernor.Find(window);

                HideWindowAlreadyOnList(window, windowView);
            }
        }

        /// <summary>
        /// A window is recorded only when its view is found; otherwise the failure is logged and
        /// nothing changes.
        /// </summary>
        public void HideOnlineWindow(IWindowViewModel windowViewModel)
        {
            var windowView = _windowGovernor.Find(windowViewModel);

            if (windowView != null)
            {
                _hiddenWindows.Add(windowViewModel);

                HideWindowAlreadyOnList(windowViewModel, windowView);
            }
            else
            {
                TelnetLog.Fail("Couldn't find the window to hide.");
            }
        }



        private void HideWindowAlreadyOnList(IWindowViewModel windowViewModel, IMobilePane view)
        {
            // Only a visible pane is hidden and kept, so that restoring later does not show a
            // window that was already out of sight.
            if (view.Visibility == Visibility.Visible)
            {
                _windowGovernor.Hide(windowViewModel);

                FinalFarewell farewell = null;
                // The callback removes its argument from the hidden set, so ShowOnlineWindows no
                // longer visits that window.
                _reaper.SubscribeForFuneralInvitation(windowViewModel, farewell ?? (farewell = (w) =>
                {
                    _hiddenWindows.Remove(w as IWindowViewModel);
                }));

            }
            else
            {
                _hiddenWindows.Remove(windowViewModel);
            }
        }

        public bool IsWindowBeingHidden(IWindowViewModel window)
        {
            return _hiddenWindows != null ? _hiddenWindows.Contains(window) : false;
        }

        public void ShowOnlineWindows()
        {
            // Iterates a copy because windows are removed from the set inside the loop.
            foreach(IWindowViewModel window in _hiddenWindows.ToList())
            {
                try
                {
                    var controls = window as IHaveControlsThatNeedOnlineUpdate;

                    if (controls != null)
                    {
                        // A busy window is moved to the busy list and skipped. Only non-busy
                        // windows are told their controls are going online.
                        if (controls.IsBusy)
                        {
                            _busyWindows.Add(window);
                            _hiddenWindows.Remove(window);
                            continue;
                        }
                        else
                        {
                            controls.NotifyAllControlsGoingOnline(window);
                        }
                    }

                    var settings = new DockManagerSettings(
                        false,
                        window.DefaultDisplaySettings.InitialLocation,
                        window.DefaultDisplaySettings.ShouldDisplayHeader,
                        window.DefaultDisplaySettings.AllowClose,
                        window.DefaultDisplaySettings.AllowDocking,
                        window.DefaultDisplaySettings.AllowFloating,
                        window.DefaultDisplaySettings.AllowInDocumentHost,
                        window.DefaultDisplaySettings.KeepInContentPaneEvenIfFloatingWinform,
                        window.DefaultDisplaySettings.DefaultFloatingSize);

                    bool showWindow = true;

                    // A window left unshown here stays in the hidden set and is tried again on the
                    // next call.
                    if (_stateMachine.IsInMode(MainWorkflow.Offline))
                    {
                        if (window is ICannotBeShownInOnlineMode)
                        {
                            showWindow = false;
                        }
                    }

                    if (showWindow)
                    {
                        _windowGovernor.Show(window, settings);
                        _hiddenWindows.Remove(window);
                    }
                }

                catch (Exception ex)
                {
                    // One failing window is reported without stopping the others. It remains in
                    // the hidden set because removal happens only after Show.
                    ExceptionTracker.Send(ex);
                }
            }

            if (_busyWindows.Count > 0)
            {
                StartBusyTimer();
            }
        }

        private void StartBusyTimer()
        {
            // A tick already scheduled covers any windows added to the busy list meanwhile.
            if (_busyTimer == null)
            {
                _busyTimer = new DispatcherTimer();
                _busyTimer.Interval = TimeSpan.FromSeconds(1);
                _busyTimer.Tick += _busyTimer_Tick;
                _busyTimer.Start();
            }
        }

        void _busyTimer_Tick(object sender, EventArgs e)
        {
            // The timer is one-shot: it is stopped, unhooked and nulled so a later
            // ShowOnlineWindows can start a new one. Busy windows go back into the hidden set and
            // are retried. One still busy is deferred again, so retries repeat every second until
            // none report busy.
            _busyTimer.Stop();
            _busyTimer.Tick -= _busyTimer_Tick;
            _busyTimer = null;

            foreach (IWindowViewModel window in _busyWindows)
            {
                _hiddenWindows.Add(window);
            }
            
            _busyWindows.Clear();

            ShowOnlineWindows();
        }

        public bool IsInWindowHidingMode
        {
            // True only in Offline mode when neither Online.Browse nor Online.Merge is active.
            get { return _stateMachine.IsInMode(MainWorkflow.Offline) &&
                       !_stateMachine.IsInMode(Foundation.Online.Browse) && !_stateMachine.IsInMode(Foundation.Online.Merge);  }
        }
    }
}
