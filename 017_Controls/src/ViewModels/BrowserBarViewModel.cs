/*
 * Keeps a browser-like back, forward and home history of views and makes sure only the current one
 * is visible. Each visit goes through HideAllButOne, which, for screen views, shows the target
 * pane and hides the other screens through the window governor; unless _isNavigating is set, it
 * also records the view in a history list capped at forty entries. GoBack, GoForward and GoHome go
 * through Navigate, which may activate a layer first and clears _isNavigating afterwards. A
 * design-time mode change resets the history and the root view, using the start-up panel settings
 * taken from the last session-change message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Foundation;
using Foundation.Interfaces;
using Caliburn.Micro;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using Utilities;

namespace Controls.ViewModels
{ 
	public class BrowserBarViewModel : ViewAware, IBrowser, IDisposable
		, IHandleModeChanged<IModeChangedMessage>, IHandle<ISessionChangedMessage>
    {

        /// <summary>
        /// When the history list reaches this count, AddBrowserScreen drops the oldest entry before
        /// appending.
        /// </summary>
        private const int HISTORY_SIZE = 40;
		/// <summary>
		/// Position of the current view in _activeScreenList; CanGoBack and CanGoForward compare it
		/// with the list bounds.
		/// </summary>
		private int _currentIndex;
		/// <summary>
		/// Set by back, forward and pane-close steps so AddBrowserScreen does not record them as
		/// new visits; Navigate clears it when done.
		/// </summary>
		private bool _isNavigating; 
  		private IKioskView _activeScreen;
        /// <summary>
        /// Target of GoHome; replaced on a design-time mode change, and by the start-up panel when
        /// the user marks that panel as home.
        /// </summary>
        private IKioskView _rootView;
		private List<IKioskView> _activeScreenList = new List<IKioskView>(HISTORY_SIZE);
        private IObservableCollection<IScreen> _screens;
		/// <summary>
		/// Both start-up values are copied from the current user on a session change and matched
		/// against IFormPane.FormId as strings.
		/// </summary>
		private bool _isStartupPanelHome;
		private string _startUpPanelId;
        /// <summary>
        /// The single pane whose Closed event is hooked; the previous one is unhooked before a new
        /// one is stored.
        /// </summary>
        private ContentPane _contentPane;
  
		protected readonly IEventAggregator _events; 
		protected readonly IWindowGovernor _windowGovernor;
		protected readonly ILayerConductor _layerConductor;
		protected readonly IStateMachine _stateMachine;
		protected readonly INodeAggregator _nodeAggregator;

        public BrowserBarViewModel(IEventAggregator events
			, IWindowGovernor windowGovernor
			, ILayerConductor layerConductor
			, IStateMachine stateMachine
			, INodeAggregator nodeAggregator )
        { 
			if(null == events || null == windowGovernor || null == layerConductor
				|| null == stateMachine || null == nodeAggregator ) 
            { 
				throw new ArgumentNullException("BrowserBarViewModel Constructor"); 
            } 
  
			_nodeAggregator = nodeAggregator;

			_events = events; 			
			_windowGovernor = windowGovernor; 
			_layerConductor = layerConductor; 
			_stateMachine = stateMachine;
			_events.Subscribe(this);  

			_rootView = _nodeAggregator.Root as IKioskView;
			// _isNavigating is still false here, so the root becomes the first history entry.
			ActiveScreen = _rootView;
			
			_stateMachine.Subscribe(this, FunctionalityModes.DesignTime);
   		} 

		#region Properties
        public IObservableCollection<IScreen> Screens
        {
            get { return _screens; }
            set { _screens = value; }
        }

		public IKioskView ActiveScreen
		{
			get { return _activeScreen; }
			set
			{
				// Ignoring a repeat of the same view keeps it from being hidden again or re-added
				// to the history.
				if (null == value || _activeScreen == value) return;
				_activeScreen = value;

				HideAllButOne(_activeScreen);
				EnableNavigationControls();
			}
		}
		
		public bool CanGoBack
		{
			get { return _currentIndex > 0; }
		}

		public bool CanGoForward
		{
			// Example: with three entries and index 1, forward is possible because 1 < 2.
			get { return _currentIndex < (_activeScreenList.Count - 1); }
		}

		public bool CanGoHome
		{
			get { return _rootView != _activeScreen; }
		}
		#endregion

		#region Methods
        public void GoBack()
        {
			_isNavigating = true;

            // The index is decremented before the read, so the history position and the shown view
            // stay in step.
            Navigate(_activeScreenList[--_currentIndex]);
        }

        public void GoForward()
        {
			_isNavigating = true;

            Navigate(_activeScreenList[++_currentIndex]);
        }

        public void GoHome()
        {
			// With the flag false, going home counts as a new visit and drops any forward history.
			_isNavigating = false;

            Navigate(_rootView);
        }
       
		public void Handle(IModeChangedMessage msg) 
		{
			if (!_stateMachine.IsInMode(FunctionalityModes.DesignTime))
			{
				return;
			}

			_isNavigating = false; 

			// The history is emptied so that HideAllButOne below records the new root as the only
			// entry, at index 0.
			_rootView = _layerConductor.ActiveItem;
			_activeScreenList.Clear();
			_currentIndex = 0;

			HideAllButOne(_rootView);
			if(Screens.Count > 0 && Screens[0] != null)
			{
				HideOtherScreens(Screens[0]);
			}

			foreach (IScreen screen in Screens)
			{
				IFormPane pane = screen as IFormPane;
				// A matching start-up panel is shown and recorded after the root, and becomes home
				// if the user chose that.
				if (pane != null && pane.FormId.ToString() == _startUpPanelId)
				{
					HideAllButOne(screen as IKioskView);

					if (_isStartupPanelHome)
					{
						_rootView = screen as IKioskView;
					}										
				}
			}
			
			EnableNavigationControls();
		} 

		public void Handle(ISessionChangedMessage message) 
		{
			IAccessControlManager manager = AccessControlProvider.Manager;
			if (manager != null && manager.CurrentSessionAccessor != null && manager.CurrentSessionAccessor.CurrentUser != null)
			{
				ISessionUser user = manager.CurrentSessionAccessor.CurrentUser;
				_isStartupPanelHome = user.IsStartUpPanelHome;
				_startUpPanelId = user.CustomPanel.StartupPanel;
			}
		} 		

		private void HideAllButOne(IKioskView screenToShow)
		{
			_activeScreen = screenToShow;    
			// Views that are not screens are only recorded; no pane is shown or hidden.
			if (screenToShow is IScreen)
			{
				IMobilePane pane  = _windowGovernor.Find(screenToShow as IWindowViewModel);
				if (pane == null)
				{
					// Returning here skips AddBrowserScreen, so an unfound pane never enters the
					// history.
					return;
				}
				pane.Visibility = Visibility.Visible;
					
				if (pane is IUtilizeContentPane)
				{
					if (_contentPane != null)
					{
						_contentPane.Closed -= OnActivePaneClosed;
					}
					_contentPane = ((IUtilizeContentPane)pane).MyContentPane;
					_contentPane.Closed += OnActivePaneClosed;
				}

				IHaveCustomMenu haveCustomMenu = screenToShow as IHaveCustomMenu;
				if (haveCustomMenu != null)
				{
					haveCustomMenu.CanShow = false;
				}

				HideOtherScreens(screenToShow as IScreen);
			}
			
			AddBrowserScreen(screenToShow);
		}

		private void OnActivePaneClosed(object sender, EventArgs e)
		{
			ContentPane pane = sender as ContentPane;
			if (pane != null && pane.IsActiveDocument)
			{
				_isNavigating = true;
				pane.Closed -= OnActivePaneClosed;

				// Example: with history [A,B,C], index 2, closing C leaves [A,B], index 1, and B
				// is shown; an empty list falls back to the root.
				_activeScreenList.Remove(_activeScreen);
				if (_activeScreenList.Count == 0)
				{
					_isNavigating = false;
					_currentIndex = 0;
					Navigate(_rootView);
					return;
				}
				_currentIndex = _currentIndex > 0 ? --_currentIndex : _currentIndex;
				Navigate(_activeScreenList[_currentIndex]);
			}
		}

		private void EnableNavigationControls()
		{
			NotifyOfPropertyChange(() => CanGoBack);
            NotifyOfPropertyChange(() => CanGoForward);
            NotifyOfPropertyChange(() => CanGoHome);
		}

		private void AddBrowserScreen(IKioskView browserScreen)
		{
			if (_isNavigating) return;

			// Example: history [A,B,C,D] at index 1, visiting E removes C and D, giving [A,B,E]
			// with index 2.
			if ((_activeScreenList.Count > 0)
                && ((_activeScreenList.Count - 1) != _currentIndex)) //clear forward history if navigated to new screen
			{
				var index = _currentIndex + 1;
				_activeScreenList.RemoveRange(index, _activeScreenList.Count - index);
			}
			if (_activeScreenList.Count >= HISTORY_SIZE)
			{
				_activeScreenList.RemoveAt(0);
			}
			// A revisited view is moved to the end, so LastIndexOf below always gives the final
			// slot.
			if (_activeScreenList.Contains(browserScreen))
			{
				_activeScreenList.Remove(browserScreen);
			}

			_activeScreenList.Add(browserScreen);
			_currentIndex = _activeScreenList.LastIndexOf(browserScreen);
		}


		private void Navigate(IKioskView view)
		{
			IFormPane formPane = view as IFormPane;
			// Navigating to the start-up panel while it is home makes it the root and asks for it
			// to be displayed again.
			if (formPane != null && formPane.FormId.ToString() == _startUpPanelId && _isStartupPanelHome)
			{
				_rootView = view;
				Utilities.TeltaNexApplication.IDisplayPanel.DisplayPanel(formPane.FormId, false);
			}
	
			ILayer layer = view as ILayer;
			if (layer != null)
			{
				ActivateLayer(layer);
			}

			HideAllButOne(view); 
			EnableNavigationControls();
			// Cleared only after HideAllButOne, so this step is not recorded but the next plain
			// visit is.
			_isNavigating = false;
		}

        private void HideOtherScreens(IScreen screenToShow)
        {
           _windowGovernor.Show(screenToShow as IWindowViewModel);
            // Hides every other screen that is a window view model, iterating over a copied list.
            Screens.ToList<IScreen>().ForEach(screen =>
            {
                if (screen != screenToShow)
                {
                    if (screen is IWindowViewModel)
                    {
                        _windowGovernor.Hide(screen as IWindowViewModel);
                    }
                }
            });
        }


		private void ActivateLayer(ILayer layer)
		{
			// The first screen is brought forward before the layer conductor activates the layer.
			if(Screens.Count > 0 && Screens[0] != null)
			{
				HideOtherScreens(Screens[0]);
			} 
			_layerConductor.ActivateItem(layer);
		}

		public void Dispose()
		{
			// Unhooks the tracked pane so its Closed event no longer calls back into this
			// instance.
			if (_contentPane != null)
			{
				_contentPane.Closed -= OnActivePaneClosed;
			}
		}

		
		#endregion 

    }
}
