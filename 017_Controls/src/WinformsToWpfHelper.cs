/*
 * Wraps a WinForms control in a Caliburn-bound dock pane and keeps the pane's close lifecycle in
 * step with the wrapped object's lifecycle. WrapControlInMobilePane hosts the control in a
 * LegacyScreen when needed and lets a form with a menu set up menu merging. It then creates a
 * ContentPane, binds it to the control and returns a WinformMobilePane over the container and the
 * pane. BindViewToViewModel binds the pane, binds its header to DisplayName and attaches a
 * DockableWindowConductor. The conductor links three paths: closing the pane reaps the view model,
 * a view model that deactivates with a close reaps itself, and reaping from elsewhere closes the
 * pane.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Forms;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using Utilities;
using Binding = System.Windows.Data.Binding;

namespace Controls
{
    public class WinformsToWpfHelper : IWinformsToWpfHelper
    {
        private readonly IGrimReaper _grimReaper;
        private readonly IEventAggregator _eventAggregator;

        public WinformsToWpfHelper(IGrimReaper grimReaper, IEventAggregator eventAggregator)
        {
            _grimReaper = grimReaper;
            _eventAggregator = eventAggregator;
        }

        public IMobilePane WrapControlInMobilePane(Control content)
        {
            // A control that is already a LegacyScreen serves as its own container; any other
            // control is added to a new one.
            LegacyScreen container = content as LegacyScreen;

            if (container == null)
            {
                container = new LegacyScreen();
                container.Controls.Add(content);
            }

            var formWithMenu = container as ILegacyProductForm;
            if (formWithMenu != null)
            {
                formWithMenu.InitializeMergeMenu();
            }

            ContentPane view = XamDockAwareWindowManager.CreateNewContentPane();

            // Binding uses the original control, not the container, so the control is the view
            // model the conductor tracks.
            BindViewToViewModel(content, view);

            XamDockAwareWindowManager.AttachEventsToContentPane(view);

            var mobilePane = new WinformMobilePane(container, view, _grimReaper);
            return mobilePane;
        }

        public void BindViewToViewModel(object content, ContentPane view)
        {
            ViewModelBinder.Bind(content, view, null);

            var haveDisplayName = content as IHaveDisplayName;
            BindDisplayName(view, haveDisplayName);

            // The conductor is not stored; it stays reachable only through the handlers it
            // registers on the pane, the view model and the reaper.
            new DockableWindowConductor(content, view, _grimReaper, _eventAggregator);
        }

        private static void BindDisplayName(ContentPane pane, IHaveDisplayName content)
        {
            // An existing header binding is kept. The new binding has no source, so DisplayName is
            // resolved against the pane's DataContext.
            if (content != null && !ConventionManager.HasBinding(pane, ContentPane.HeaderProperty))
            {
                var displayNameBinding = new Binding("DisplayName")
                {
                    Mode = BindingMode.TwoWay
                };

                pane.SetBinding(ContentPane.HeaderProperty, displayNameBinding);
            }
        }

        private class DockableWindowConductor
        {
            private readonly ContentPane _view;
            private readonly object _viewModel;
            /// <summary>
            /// Set when the conductor itself starts a close, so OnClosing lets that one close
            /// through without asking the guard again.
            /// </summary>
            private bool _isClosing;
            /// <summary>
            /// Set while a close that began in the view model is being handled; it stops OnClosed
            /// from reaping a second time and stops OnDeactivated from re-entering.
            /// </summary>
            private bool _isDeactivatingFromViewModel;
            private IGrimReaper _grimReaper;
            private IEventAggregator _eventAggregator;

            public DockableWindowConductor(object viewModel, ContentPane view, IGrimReaper grimReaper, IEventAggregator eventAggregator)
            {
                _viewModel = viewModel;
                _view = view;
                _grimReaper = grimReaper;

                _view.Closed += OnClosed;

                var deactivate = viewModel as IDeactivate;
                if (deactivate != null)
                {
                    deactivate.Deactivated += OnDeactivated;
                }


                var guardClose = viewModel as IGuardClose;
                if (guardClose != null)
                {
                    // Only a view model that can veto closing gets its guard consulted before the
                    // pane closes.
                    view.Closing += OnClosing;
                }

                // When the reaper reaps this view model for any other reason, the callback
                // force-closes the pane.
                _grimReaper.SubscribeForFuneralInvitation(_viewModel, CloseViewOfDoomedViewModel);

                _eventAggregator = eventAggregator;
            }

            private void OnClosed(object sender, EventArgs e)
            {
                using (new BatchProcessingSuspendAction(SuspendAction.SuspendActionType.BatchProcessingSuspend | SuspendAction.SuspendActionType.GarbageCollectionSuspend))
                {
                    _view.Closed -= OnClosed;
                    _view.Closing -= OnClosing;

                    var deactivate = _viewModel as IDeactivate;
                    if (deactivate != null)
                    {
                        deactivate.Deactivated -= OnDeactivated;
                    }

                    // When the view model started the close, OnDeactivated is already reaping it.
                    // Otherwise the pane closed first, so the close callback from the constructor
                    // is marked done before the view model is reaped.
                    if (!_isDeactivatingFromViewModel)
                    {
                        _grimReaper.MarkAsAlreadyDone(_viewModel, CloseViewOfDoomedViewModel);
                        _grimReaper.Reap(_viewModel);
                    }
                }
            }

            private void OnDeactivated(object sender, DeactivationEventArgs e)
            {
                // Only deactivations that close the view model are handled, and nested calls
                // during reaping are ignored.
                if (!e.WasClosed || _isDeactivatingFromViewModel) return;

                _isDeactivatingFromViewModel = true;
                // Reaping fires CloseViewOfDoomedViewModel, and _isClosing makes OnClosing skip
                // the guard for that close. The finally block clears both flags even if reaping
                // throws.
                _isClosing = true;
                try
                {
                    if (sender is IScreen)
                    {
                        // The true flag marks a real close, unlike the false that CollapseView
                        // sends for a pane that is only hidden.
                        _eventAggregator.Publish(new WorkspaceDeactivatedMessage(sender as IScreen, true), null);
                    }
                    _grimReaper.Reap(sender);

                }
                finally
                {
                    _isClosing = false;
                    _isDeactivatingFromViewModel = false;
                }
            }

            /// <summary>
            /// The guard answers through a callback. If the answer arrives during the CanClose
            /// call, it decides Cancel directly. Otherwise the close is cancelled now, and a later
            /// yes re-runs Close with _isClosing set.
            /// </summary>
            private void OnClosing(object sender, PaneClosingEventArgs e)
            {
                if (_isClosing)
                {
                    _isClosing = false;
                    return;
                }

                var closer = new AsyncCloser(this, _viewModel as IGuardClose);

                if (closer.CallbackHasFinishedRunning)
                {
                    e.Cancel = closer.CloseShouldBeCanceled;
                }
                else
                {
                    closer.NeedToCallCloseAgain = true;
                    e.Cancel = true;
                }
            }

            private void CloseViewOfDoomedViewModel(object viewModel)
            {
                // AllowClose is forced to true so that a pane locked against closing still closes
                // when its view model is reaped.
                _view.AllowClose = true;
                _view.ExecuteCommand(ContentPaneCommands.Close);
            }

            /// <summary>
            /// Asks the view model's guard whether the pane may close, and records the answer for
            /// OnClosing or acts on a late answer itself.
            /// </summary>
            private class AsyncCloser
            {
                public bool NeedToCallCloseAgain { get; set; }
                public bool CallbackHasFinishedRunning { get; private set; }
                public bool CloseShouldBeCanceled { get; private set; }
                private DockableWindowConductor _parentClass;

                public AsyncCloser(DockableWindowConductor winHelper, IGuardClose canCloseGuard)
                {
                    if (canCloseGuard == null) return;

                    _parentClass = winHelper;
                    NeedToCallCloseAgain = false;
                    CallbackHasFinishedRunning = false;
                    CloseShouldBeCanceled = false;
                    canCloseGuard.CanClose(AsyncCanClose);
                }

                private void AsyncCanClose(bool canClose)
                {
                    Execute.OnUIThread(() =>
                    {
                        // A late yes re-issues the Close command. A view model that intercepts
                        // closing is hidden instead.
                        if (NeedToCallCloseAgain && canClose == true)
                        {
                            var interceptVm = _parentClass._viewModel as IInterceptClose;
                            if (interceptVm == null)
                            {
                                _parentClass._isClosing = true;
                                _parentClass._view.ExecuteCommand(ContentPaneCommands.Close);
                            }
                            else
                            {
                                CollapseView();
                            }
                        }
                        else
                        {
                            var interceptVm = _parentClass._viewModel as IInterceptClose;
                            if (interceptVm == null)
                            {
                                // An answer received during the CanClose call, with no
                                // interceptor, cancels the close exactly when canClose is false.
                                CloseShouldBeCanceled = !canClose;
                            }
                            else
                            {
                                // With an interceptor the pane is always collapsed. The close is
                                // cancelled unless WhatToDoOnClose is Close; for example, any
                                // other value leaves the pane open but hidden.
                                CloseShouldBeCanceled = (interceptVm.WhatToDoOnClose != WaysToDisappear.Close);
                                CollapseView();
                            }
                        }
                        CallbackHasFinishedRunning = true;
                    });
                }

                private void CollapseView()
                {
                    // The false flag tells listeners that the workspace is hidden, not closed.
                    var screen = _parentClass._viewModel as IScreen;
                    if (screen != null) _parentClass._eventAggregator.Publish(new WorkspaceDeactivatedMessage(screen, false), null);
                    
                    _parentClass._view.Visibility = Visibility.Collapsed;
                }


            }
        }
    }

}
