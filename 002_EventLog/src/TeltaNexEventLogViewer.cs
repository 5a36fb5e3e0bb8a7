/*
 * A Windows Forms screen that hosts an EventLogII control, shared through a lazily created
 * Instance. Initialize must run before the screen is usable: it builds the controls, subscribes to
 * the event aggregator and marks the screen initialized. A close request is refused, leaving the
 * screen hidden, unless the application is shutting down. When the form does close, it disposes
 * the log control, clears Instance so the next access builds a new viewer, and unsubscribes. A
 * FileClearEvent unchecks the user-filter box, which turns the control's user filter off through
 * the same CheckedChanged path a click uses.
 */
using EventLog.Interfaces;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Caliburn.Micro;

namespace EventLog
{
    public class TeltaNexEventLogViewer : Utilities.LegacyScreen, IEventLog, IInterceptClose, IReapOnlyOnApplicationClose, IHandle<FileClearEvent>
    {
        private static object _syncRoot = new object();
        /// <summary>
        /// volatile keeps the unlocked null check in Instance from seeing a half-constructed
        /// viewer.
        /// </summary>
        private static volatile TeltaNexEventLogViewer _instance;

        private bool _initializeCalled;
        private EventLogPresenter _logPresenter;
        private IEventAggregator _eventAggregator;
        private EventLogActivatedHandler _eventLogActivated;

        private IContainer components;
        private Panel panel1;
        private Panel panel2;
        private CheckBox chkApplyUserFilter;
        private EventLogII _logViewCtrl;

        public TeltaNexEventLogViewer()
        {
        }

        public static TeltaNexEventLogViewer Instance
        {
            get
            {
                // The second check under the lock stops two threads that both saw null from each
                // creating a viewer.
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new TeltaNexEventLogViewer();
                        }
                    }
                }
                return _instance;
            }
        }

        public bool IsinitializeCalled
        {
            get { return _initializeCalled; }
        }

        public IEventLogView LogViewCtrl
        {
            get { return _logViewCtrl; }
        }

        public EventLogPresenter LogPresenter
        {
            get { return _logPresenter; }
            set { _logPresenter = value; }
        }

        #region Implement IEventLog

        public void Initialize()
        {
            // Initialize takes the same lock as Instance and the close handler, so building the
            // screen cannot interleave with tearing it down.
            lock (_syncRoot)
            {
                InitializeComponent();


                if (_eventAggregator == null)
                {
                    _eventAggregator = IoC.Get<IEventAggregator>();
                    GuardClause.Confirm("EventLogII _eventAggregator", _eventAggregator);
                }
                _eventAggregator.Subscribe(this);

                FormClosed += TeltaNexEventLogViewer_FormClosed;
                // The FormClosed handler checks this flag before unsubscribing, because
                // _eventAggregator is only assigned here.
                _initializeCalled = true;

                if (WindowState == FormWindowState.Minimized)
                {
                    WindowState = FormWindowState.Normal;
                }
           
                SupportedMenuItems = Utilities.TeltaNexApplication.SUPPORTED_AUXILIARY_SCREEN_CONTEXTMENU_ITEMS;
                    
                // In Performance Manager mode the filter panel is hidden, so the checkbox cannot
                // be toggled.
                if (ApplicationState.IsPerformanceManager)
                {
                    panel1.Visible = false;
                }
            }
        }
        public event EventLogActivatedHandler EventLogActivated
        {
            add
            {
                EventLogActivatedHandler prevHandler;
                EventLogActivatedHandler currHandler = _eventLogActivated;
                // Lock-free add: the combined delegate is stored only if the field still holds the
                // value read. If another thread changed it in between, the loop retries with the
                // newer value.
                do
                {
                    prevHandler = currHandler;
                    EventLogActivatedHandler newHandler = (EventLogActivatedHandler)Delegate.Combine(prevHandler, value);
                    currHandler = System.Threading.Interlocked.CompareExchange<EventLogActivatedHandler>(ref _eventLogActivated, newHandler, prevHandler);
                } while (currHandler != prevHandler);
            }
            remove
            {
                EventLogActivatedHandler prevHandler;
                EventLogActivatedHandler currHandler = _eventLogActivated;
                do
                {
                    prevHandler = currHandler;
                    // Delegate.Remove takes out the last matching entry in the invocation list;
                    // the retry loop works the same way as in add.
                    EventLogActivatedHandler newHandler = (EventLogActivatedHandler)Delegate.Remove(prevHandler, value);
                    currHandler = System.Threading.Interlocked.CompareExchange<EventLogActivatedHandler>(ref _eventLogActivated, newHandler, prevHandler);
                } while (currHandler != prevHandler);
            }
        }
        #endregion

        /// Apparently this screen is Inconsistent with the design where it pops from the right 
        /// Current behaviour = if it is restored, then maximized/open. Unexpected behaviour of the layout.
        /// Desired behaviour = always restored.
        /// 
        /// alas this screen does not follow the design
        protected override void OnActivate()
        {
            // The window is restored to Normal before focusing, so it never reopens maximized or
            // minimized.
            this.WindowState = FormWindowState.Normal;
            this.Focus();
            base.OnActivate();
            // Subscribers are notified after base activation; with none attached, the
            // null-conditional call does nothing.
            _eventLogActivated?.Invoke();
        }

        #region Implement IInterceptClose

        public override void CanClose(Action<bool> callback)
        {
            // The callback gets true only when WhatToDoOnClose is Closed. Otherwise it gets false,
            // and the screen is kept and hidden.
            callback(WhatToDoOnClose == WaysToDisappear.Closed);
        }

        public WaysToDisappear WhatToDoOnClose
        {
            get
            {
                // Either an apocalypse in progress or one merely requested is enough to allow a
                // real close.
                return (Utilities.GrimReaper.Instance.IsApocalypse || Utilities.GrimReaper.Instance.ApocalypseRequested) ? WaysToDisappear.Closed : WaysToDisappear.Hidden;
            }
        }

        #endregion


        #region Implement IAuxiliaryScreen
        /* default settings of Docking manager object */
        private DockManagerSettings _defaultDisplaySettings = new DockManagerSettings(true, Infragistics.Windows.DockManager.PaneLocation.Floating, true, true, false, true, false, true, new System.Windows.Size(1060, 700));

        public override DockManagerSettings DefaultDisplaySettings
        {
            get { return _defaultDisplaySettings; }
            set { _defaultDisplaySettings = value; }
        }
        #endregion


        #region implement private and protected member


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The close handler is detached so a disposed form no longer refers to it.
                FormClosed -= TeltaNexEventLogViewer_FormClosed;
                if (_logViewCtrl != null)
                {
                    _logViewCtrl.Dispose();
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        private void TeltaNexEventLogViewer_FormClosed(object sender, FormClosedEventArgs e)
        {
            lock (_syncRoot)
            {
                // Without a prior Initialize, _eventAggregator may still be null, so nothing is
                // torn down.
                if (_initializeCalled == true)
                {
                    if (_instance != null && _logViewCtrl != null)
                    {
                        // Clearing _instance makes the next Instance access create a fresh viewer
                        // instead of returning this closed one.
                        _instance._logViewCtrl.Dispose();
                        _instance = null;
                    }
                    
                    _eventAggregator.Unsubscribe(this);
                }
            }
        }


        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TeltaNexEventLogViewer));
            panel1 = new Panel();
            panel2 = new Panel();
            chkApplyUserFilter = new CheckBox();
            _logViewCtrl = new EventLogII();
            SuspendLayout();

            panel1.Controls.Add(chkApplyUserFilter);
            panel1.Dock = DockStyle.Top;
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(284, 40);
            panel1.TabIndex = 0;

            panel2.Controls.Add(_logViewCtrl);
            panel2.Dock = DockStyle.Fill;
            panel2.Location = new System.Drawing.Point(0, 41);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(284, 221);
            panel2.TabIndex = 1;

            chkApplyUserFilter.AutoSize = true;
            chkApplyUserFilter.Location = new System.Drawing.Point(12, 12);
            chkApplyUserFilter.Name = "chkApplyUserFilter";
            chkApplyUserFilter.Size = new System.Drawing.Size(193, 17);
            chkApplyUserFilter.TabIndex = 0;
            chkApplyUserFilter.Text = "View current user's filtered event(s).";
            chkApplyUserFilter.UseVisualStyleBackColor = true;
            chkApplyUserFilter.CheckedChanged += chkApplyUserFilter_CheckedChanged;

            _logViewCtrl.Dock = DockStyle.Fill;
            _logViewCtrl.Location = new System.Drawing.Point(0, 0);
            _logViewCtrl.LogPresenter = null;
            _logViewCtrl.Name = "_logViewCtrl";
            _logViewCtrl.Size = new System.Drawing.Size(510, 289);
            _logViewCtrl.TabIndex = 0;

            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(510, 289);
            Controls.Add(panel2);
            Controls.Add(panel1);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Name = "TeltaNexEventLogViewer";
            Text = "Event Log Viewer";
            SizeGripStyle = SizeGripStyle.Show;
            ResumeLayout(false);
            PerformLayout();
        }


        #endregion

        /// <summary>
        /// Show EventLog screen based on preset FilterType, not applying FilterType for this, but applying user applied filter.
        /// For example, in Expert mode, if user opens EventLog screen based on FilterType.TEMPORARY_NEW_USERCODE_FILTER,
        /// this method will not reset current FilterType. But will apply User applied Filter. If user has not applied any filter yet
        /// it will apply All.
        /// </summary>
        private void chkApplyUserFilter_CheckedChanged(object sender, EventArgs e)
        {
            // The checkbox state goes straight to the control: checked applies the user's filter,
            // unchecked turns it off.
            this._logViewCtrl.ApplyUserEventFilter(this.chkApplyUserFilter.Checked);
        }


        #region Handlers
        public void Handle(FileClearEvent message)
        {
            // CheckedChanged fires only if the box was checked, so this turns the user filter off
            // just when it was on.
            this.chkApplyUserFilter.Checked = false;
        }
        #endregion
    }
}
