using Caliburn.Micro;
using Foundation;
using Foundation.Extensions;
using Foundation.Interfaces;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Controls.Events;
using Infragistics.Windows.DockManager;
using Infragistics.Windows.DockManager.Events;
using Infragistics.Windows.Themes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Winforms = System.Windows.Forms;

namespace Controls
{
  /// <summary>
  /// An IWindowManager implementation which wraps an XamDockManager control for window/view management.
  /// </summary>
  public class XamDockAwareWindowManager : WindowManager, IWindowGovernor
  {
    private const double VERTICAL_SPLITPANE_DEFAULT_WIDTH       = 300.0;
    private const double HORIZONTAL_SPLITPANE_DEFAULT_HEIGHT    = 250.0;
    private const int    MEAS_VERTICAL_SPLITPANE_DEFAULT_WIDTH  = 234;    
    
    private Window              _window     = null;
    private XamDockManager      _dockManager = null;    
    private DocumentContentHost _documentHost;
    private TabGroupPane        _documentTabPane;
    private string              _customTheme = string.Empty;

    private readonly IWinformsToWpfHelper          _formsHelper;
    private readonly IGrimReaper                   _grimReaper;
    private readonly IGenericViewModelFactory      _viewModelFactory;
    private readonly ViewModelToMobilePaneMap      _viewModelToPaneMap;    

    #region Instantiation and Private Variables Replacement (for unit tests)

    public XamDockAwareWindowManager( IGenericViewModelFactory viewModelFactory, IGrimReaper grimReaper, IWinformsToWpfHelper formsHelper )
    {
      // All three dependencies are required. The message names the constructor, not the parameter
      // that was null.
      if ( grimReaper == null || viewModelFactory == null || formsHelper == null )
        throw new ArgumentNullException( "XamDockAwareWindowManager constructor" );

      _viewModelToPaneMap = new ViewModelToMobilePaneMap();

      _grimReaper         = grimReaper;
      _formsHelper        = formsHelper;
      _viewModelFactory   = viewModelFactory;

      _customTheme        = GetMetroDarkTheme();
      _window             = null;
      _dockManager        = null;
    }

    // For unit tests to reset state of window manager
    public void ReplacePrivateVariablesForUnitTests( Window newWindow, XamDockManager newXamManager )
    {
      _window       = newWindow;
      _dockManager  = newXamManager;
    }

    #endregion Instantiation

    #region IViewerGovernor Implementation
    /// <summary>
    /// Uses <see cref="ViewModelToMobilePaneMap"/> to find the <see cref="IMobilePane"/> for <see cref="VM"/>. 
    /// </summary>
    /// <remarks>
    /// WinForms Controls might also match if the viewmodel is a form base, since the wrappers are created using a winforms control as the key.
    /// </remarks>
    /// <param name="viewModel">The <see cref="VM"/> object to search for.</param>
    /// <param name="context">An additional parameter to be used to find the window, eg.KeypadModelType.</param>
    /// <returns>An <see cref="IMobilePane"/> if found, otherwise null.</returns>
    public IMobilePane Find( IWindowViewModel viewModel, object context = null )
    {
      return _viewModelToPaneMap.GetMobilePane( viewModel, context );
    }

    /// <summary>
    /// Returns the first <see cref="IMobilePane"/> that returns true for the <see cref="VM"/> condition.
    /// </summary>
    /// <remarks>
    /// You can't pass a winform to this method using the condition, since winform stuff is wrapped in a <see cref="WinFormMobilePane"/>.  
    /// The only way to get use these wrappers is compare the <see cref="VM"/> part of the <see cref="IMobilePane"/>.
    /// To find a winform generally you can use the <see cref="Find(Control)"/> method.
    /// </remarks>
    /// <param name="condition">The condition used to find the window.</param>
    /// <returns>The top <see cref="IMobilePane"/> if condition returns true, otherwise null.</returns>
    public IMobilePane FindFirst( Predicate<IWindowViewModel> condition )
    {
      // Only the map's view models are tested, so a WinForms control matches only through the view
      // model it was stored under. The first match in the map's enumeration order wins.
      foreach ( var model in _viewModelToPaneMap.ViewModels )
        if ( condition( model ) )
          return _viewModelToPaneMap.GetMobilePane( model, null );
      
      return null;
    }

    /// <summary>
    /// Returns a <see cref="HashSet"/> of <see cref="IMobilePane"/> that satisfy the <see cref="VM"/> condition.
    /// </summary>
    /// <remarks>
    /// You can't pass a winform to this method using the condition, since winform stuff is wrapped in a <see cref="WinFormMobilePane"/>.  
    /// The only way to get use these wrappers is compare the <see cref="VM"/> part of the <see cref="IMobilePane"/>.
    /// To find a winform generally you can use the <see cref="Find(Control)"/> method.
    /// </remarks>
    /// <param name="condition">The condition used to find the window.</param>
    /// <returns>Every <see cref="IMobilePane"/> for which the condition returns true.</returns>
    public HashSet<IMobilePane> FindAll( Predicate<IWindowViewModel> condition )
    {
      var found = new HashSet<IMobilePane>();

      foreach ( var model in _viewModelToPaneMap.ViewModels )
        if ( condition( model ) )
          found.Add( _viewModelToPaneMap.GetMobilePane( model, null ) );

      return found;
    }

    /// <summary>
    /// Provides a <see cref="HashSet"/> of every <see cref="IWindowViewModel"/> that satisfies a condition.
    /// </summary>
    /// <param name="condition"></param>
    /// <returns></returns>
    public HashSet<IWindowViewModel> FindAllWindowViewModels( Predicate<IWindowViewModel> condition )
    {
      var found = new HashSet<IWindowViewModel>();

      foreach ( var model in _viewModelToPaneMap.ViewModels )
        if ( condition( model ) )
          found.Add( model );

      return found;
    }

    /// <summary>
    /// Provides the first <see cref="IWindowViewModel"/> that satisfies a condition.
    /// </summary>
    /// <param name="condition"></param>
    /// <returns></returns>
    public IWindowViewModel FindFirstWindowViewModel( Predicate<IWindowViewModel> condition )
    {
      foreach ( var model in _viewModelToPaneMap.ViewModels )
        if ( condition( model ) )
          return model;

      return null;
    }

    /// <summary>
    /// Displays the window and its views, respecting settings where possible 
    /// Be careful to not switch on the type of <paramref name="viewModel"/> to route to winform stuff, use <see cref="IFormPane"/> instead.
    /// This is because if you for example set the control to the window 'Content' as opposed to making a <see cref="WinFormMobilePane"/>, it will not no how to capture the underlying stuff.
    /// Grim Reaper is checked, when Apocalypse this method will be skipped.
    /// </summary>
    /// <param name="viewModel"> The view model to show.</param>
    /// <param name="settings">The window manager settings.</param>
    public void Show( IWindowViewModel viewModel, DockManagerSettings settings = null, object context = null )
    {
      // While the grim reaper reports the apocalypse, or while all clicks are suspended, Show does
      // nothing and no pane is created.
      if ( _grimReaper.IsApocalypse || SuspendAction.ActionIsSuspended( SuspendAction.SuspendActionType.AllClicks ) )
        return;

      // A view model that is also a WinForms control is sent to the WinForms overloads, so that it
      // gets wrapped in a WinForms mobile pane and is not placed directly as WPF content.
      var winformViewModel = viewModel as Winforms.Control;

      // With null settings, the view model's DefaultDisplaySettings are used, so that property
      // must not be null.
      if ( settings == null )
        settings = viewModel.DefaultDisplaySettings;

      switch ( settings.InitialLocation )
      {
        case PaneLocation.Floating:
        case PaneLocation.FloatingOnly:

          if ( winformViewModel != null )
            ShowFloatingWindow( winformViewModel, settings );
          else
            ShowFloatingWindow( viewModel, context, settings );
          break;

        case PaneLocation.Document:

          if ( winformViewModel != null )
            ShowDocumentWindow( winformViewModel, settings );
          else
            ShowDocumentWindow( viewModel, context, settings );
          break;

        default: // Everything else docks.

          if ( winformViewModel != null )
            ShowDockedWindow( winformViewModel, settings );
          else
            ShowDockedWindow( viewModel, context, settings );
          break;
      }      
    }

    /// <summary>
    /// Hides an <see cref="IWindowViewModel"/> by setting it's corresponding <see cref="IMobilePane"/> <see cref="IMobilePane.Visibility"/> to <see cref="Visibility.Collapsed"/>.
    /// </summary>
    /// <param name="viewModel"></param>
    /// <param name="context"></param>
    public void Hide( IWindowViewModel viewModel, object context = null )
    {
      IMobilePane pane = _viewModelToPaneMap.GetMobilePane( viewModel, context );
      if ( pane != null )
        pane.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Closes an <see cref="IWindowViewModel"/> by closing it's corresponding <see cref="IMobilePane"/>. 
    /// The pane will be removed from the <see cref="ViewModelToMobilePaneMap"/> once the grim reaper reports it as closed, ex.
    /// - Caller does Close() 
    /// - A pane is closed via clicking the tabs close button
    /// - A pane is allowed to close by automatically by XamDockManager.
    /// </summary>
    /// <param name="viewModel"></param>
    /// <param name="context"></param>
    public void Close( IWindowViewModel viewModel, object context = null )
    {
      var pane = _viewModelToPaneMap.GetMobilePane( viewModel, context );

      // A view model without a pane is logged as a failure, and nothing is thrown.
      if ( pane != null )
        pane.Close();
      else
        Foundation.TelnetLog.Fail( "Tried to close a view model with no mobile pane." );
    }

    /// <summary>
    /// Provides a <see cref="ContentPane"/> that exists for every item, in the order they've become visible (use for keyboard nav, etc.). 
    /// This order is not guaranteed to be consistent.
    /// Grim Reaper is checked, when Apocalypse if will return a new list of 0 <see cref="ContentPane"/>.
    /// </summary>
    /// <param name="paneNavigationOrder"></param>
    /// <returns>An ordered collection of <see cref="ContentPane"/> based on visibility.</returns>
    public IEnumerable<ContentPane> GetPanesInVisisbleOrder( PaneNavigationOrder paneNavigationOrder )
    {
      if ( _grimReaper.IsApocalypse )
        return new List<ContentPane>();

      return DockManager.GetPanes( paneNavigationOrder );
    }

    /// <summary>
    /// Creates a new modal <see cref="Window"/> for the root model and shows it.
    /// When the root model is a <see cref="ICloseableModalDialog"/> it is given the window as its closeable view.
    /// The parent of this <see cref="Window"/> is set to the application's main window.
    /// </summary>
    /// <param name="rootModel"></param>
    /// <param name="context"></param>
    /// <param name="settings"></param>
    /// <returns></returns>
    public override bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
    {
      var newWindow = this.CreateWindow( rootModel, true, context, settings );

      // The modal window is given to the dialog so it can close itself. Its owner is the main
      // window, so Application.Current must be non-null.
      if ( rootModel is ICloseableModalDialog )
        ( rootModel as ICloseableModalDialog ).CloseableView = newWindow;
      
      newWindow.Owner = Application.Current.MainWindow;
      return newWindow.ShowDialog();
    }

    /// <summary>
    /// Displays the window and its views Docked.
    /// </summary>
    /// <param name="viewModel">The view model to show.</param>
    /// <param name="context">An additional parameter to be used to find the window, eg.KeypadModelType.</param>
    /// <param name="settings">The window manager settings.</param>
    public void ShowDockedWindow( IWindowViewModel viewModel, object context, DockManagerSettings settings = null )
    {
      // The default settings dock on the left, disallow closing and floating, and keep the pane
      // out of the document host.
      if ( settings == null )
        settings = new DockManagerSettings( selectWhenShown: true, initialLocation: PaneLocation.DockedLeft, allowClose: false,
                                            allowFloating: false, allowInDocumentHost: false );

      IMobilePane mobilePane = FindOrCreateView( viewModel, context, settings );
      Dock( mobilePane, settings );
    }

    /// <summary>
    /// Displays the window and its views Floating. 
    /// </summary>
    /// <param name="viewModel">The view model to show.</param>
    /// <param name="context">An additional parameter to be used to find the window, eg.KeypadModelType.</param>
    /// <param name="settings">The window manager settings.</param>
    public void ShowFloatingWindow( IWindowViewModel viewModel, object context, DockManagerSettings settings = null )
    {
      if ( settings == null )
        settings = new DockManagerSettings( selectWhenShown: true, initialLocation: PaneLocation.DockedLeft, allowClose: false,
                                            allowFloating: false, allowInDocumentHost: false );
      
      IMobilePane mobilePane = FindOrCreateView( viewModel, context, settings );
      Float( mobilePane, settings );
    }

    /// <summary>
    /// Displays the window and its views in the Document host section. 
    /// </summary>
    /// <param name="viewModel">The view model to show.</param>
    /// <param name="context">An additional parameter to be used to find the window, eg.KeypadModelType.</param>
    /// <param name="settings">The window manager settings.</param>
    public void ShowDocumentWindow( IWindowViewModel viewModel, object context, DockManagerSettings settings = null )
    {
      if ( settings == null )
        settings = new DockManagerSettings( selectWhenShown: true, initialLocation: PaneLocation.DockedLeft, allowClose: false,
                                            allowFloating: false, allowInDocumentHost: false );

      IMobilePane mobilePane = FindOrCreateView( viewModel, context, settings );
      DockInDocumentWindow( mobilePane, settings );
    }
      
    /// <summary>
    /// An action performed when an <see cref="IWindowViewModel"/> has finished closing, calls <see cref="ContentPane.Close"/> is <see cref="ViewModelToMobilePaneMap"/> contains a match.
    /// </summary>
    /// <param name="content"></param>
    public void CloseWindow( IWindowViewModel content )
    {
      var mobilePane = Find( content, null );
      if ( mobilePane != null )
        mobilePane.Close();
    }

    #region Winforms

    /// <summary>
    /// Displays the winform view, respecting settings where possible 
    /// </summary>
    /// <param name="content"></param>
    /// <param name="settings"></param>
    public void ShowDockedWindow( Winforms.Control content, DockManagerSettings settings = null )
    {
      if (settings == null)
        settings = new DockManagerSettings( selectWhenShown: true, initialLocation: PaneLocation.DockedLeft, allowClose: false,
                                            allowFloating: false, allowInDocumentHost: false );
      
      var mobilePane = FindOrCreate( content );
      Dock( mobilePane, settings );
    }

    /// <summary>
    /// Displays the winform view, respecting settings where possible 
    /// </summary>
    /// <param name="content"></param>
    /// <param name="settings"></param>
    public void ShowFloatingWindow( Winforms.Control content, DockManagerSettings settings = null )
    {
      if ( settings == null )
        settings = new DockManagerSettings( selectWhenShown: true, initialLocation: PaneLocation.DockedLeft, allowClose: false,
                                            allowFloating: false, allowInDocumentHost: false );

      var mobilePane = FindOrCreate( content );
      Float( mobilePane, settings );
    }

    /// <summary>
    /// Displays the winform view, respecting settings where possible 
    /// </summary>
    /// <param name="content"></param>
    /// <param name="settings"></param>
    public void ShowDocumentWindow( Winforms.Control content, DockManagerSettings settings = null )
    {
      if (settings == null)
        settings = new DockManagerSettings( selectWhenShown: true, initialLocation: PaneLocation.DockedLeft, allowClose: false,
                                            allowFloating: false, allowInDocumentHost: false );

      var mobilePane = FindOrCreate( content );
      DockInDocumentWindow( mobilePane, settings );
    }
    
    /// <summary>
    /// Provides the <see cref="IMobilePane"/> containing a <see cref="Winforms.Control"/>.
    /// </summary>
    /// <param name="winFormView"></param>
    /// <returns></returns>
    public IMobilePane Find( Winforms.Control winFormView )
    {
      // A null control gives null instead of scanning the map.
      if ( winFormView == null )
        return null;

      return FindPaneContainingControl( winFormView );
    }

    /// <summary>
    /// An action performed when a <see cref="Winforms.Control"/> has finished closing, 
    /// calls <see cref="ContentPane.Close"/> if <see cref="ViewModelToMobilePaneMap"/> contains a match.
    /// </summary>
    /// <param name="content"></param>
    public void CloseWindow( Winforms.Control content )
    {
      var mobilePane = FindPaneContainingControl( content );
      if ( mobilePane != null )
        mobilePane.Close();
    }

    #endregion Winforms

    /// <summary>
    /// Provides the first <see cref="IMobilePane"/> that has a specified TContent. 
    /// </summary>
    /// <typeparam name="TContent">The type to search for.</typeparam>
    public IMobilePane Find<TContent>()
    {
      return FindFirst( ViewModelTypeCondition<TContent> );
    }

    #endregion IViewerGovernor Implementation

    #region Private Methods 

    private IMobilePane FindOrCreateView( IWindowViewModel viewModel, object context, DockManagerSettings settings )
    {
      // The lookup passes a null context, not the caller's context, while a new pane is stored
      // under the caller's context.
      var mobilePane = Find( viewModel, null );
      if ( mobilePane != null )
        return mobilePane;

      return CreateMobilePaneForViewModel( viewModel, context, settings );
    }    

    /// <summary>
    /// Find the first <see cref="IMobilePane"/> whose <see cref="IWindowViewModel"/> is of type <see cref="TContent"/>.
    /// Returns the default value if no such view model is found.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    private T FindViewModelByType<T>()
    {
      // The type test is repeated before casting. When nothing is found, default(T) is returned,
      // which is null for reference types.
      var existingSettingsView = FindFirst( ViewModelTypeCondition<T> );

      if ( existingSettingsView != null && existingSettingsView.ViewModel is T )
        return (T)existingSettingsView.ViewModel;

      return default(T);
    }
    
    private static bool ViewModelTypeCondition<T>( object viewModel )
    {
      return viewModel is T;
    }

    private string GetMetroDarkTheme()
    {
      try
      {
        var dictionary  = new ResourceDictionary();
        // The theme dictionary is looked up in the application assembly by its pack URI. When
        // building the URI or registering the theme throws, the built-in Office2k7Black theme name
        // is returned and construction still succeeds.
        string path     = string.Format( "pack://application:,,,/{0};component/Resources/Themes/DockManagerMetroDark.xaml", TeltaNexStrings.AppAssemblyName );

        dictionary.Source = new Uri( path, UriKind.RelativeOrAbsolute );
        ThemeManager.Register( "CustomDockManagerTheme", "DockManager", dictionary );
        return "CustomDockManagerTheme";
      }
      catch ( Exception )
      {
         return "Office2k7Black";
      }      
    }
    
    private void Dock( IMobilePane mobilePane, DockManagerSettings settings )
    {
      if ( _grimReaper.IsApocalypse )
        return;
      
      // Docking a WinForms pane closes any open form with the same FormId but a different
      // FormType, so one form id never shows two form types.
      CaterToWinformSpecialCasesIfNeeded( mobilePane, putInContentPane: true );

      var pane = GetContentPaneIfPossible( mobilePane );
      var splitPane = XamDockManagerHelper.FindSplitPaneWithLocationOrCreate( GetDockingManager( _window ), settings.InitialLocation );

      // A pane with no parent has not been placed in the layout yet, so it is added. A pane that
      // already has a parent is only reselected, and only when SelectWhenShown is set.
      if ( pane != null && pane.Parent == null )
      {
        // A split pane is expected to hold a single tab group at index 0. The group is created
        // when the split pane is empty, and panes are then added to it.
        if ( splitPane.Panes.Count == 0 )
        {
          var tabPane = new TabGroupPane();
          splitPane.Panes.Add( tabPane );
        }
        // When the first child is not a TabGroupPane, the content pane is not added anywhere and
        // is still reported as new below.
        var tabGroup = splitPane.Panes[0] as TabGroupPane;
        if ( tabGroup != null )
        {
          if ( !tabGroup.Items.Contains( pane ) )
            tabGroup.Items.Add( pane );

          if ( settings.SelectWhenShown )
            tabGroup.SelectedItem = pane;
        }

        // A split pane without a parent was just created by FindSplitPaneWithLocationOrCreate and
        // has not been added to the dock manager yet.
        if ( splitPane.Parent == null )
        {
          SplitPane shiftedPane = null;
          // Before a new right-docked split pane is added, a top-docked split pane is taken out
          // and then added again after it, so the top pane keeps a later position in the Panes
          // collection than the right pane.
          if ( settings.InitialLocation == PaneLocation.DockedRight && DockManager.Panes != null )
          {
            shiftedPane = DockManager.Panes.FirstOrDefault( x => XamDockManagerHelper.GetSplitPaneLocation( x ) == PaneLocation.DockedTop );
            if ( shiftedPane != null )
              DockManager.Panes.Remove( shiftedPane );
          }

          DockManager.Panes.Add( splitPane );

          if ( shiftedPane != null )
            DockManager.Panes.Add( shiftedPane );
        }

        // The measurement control panel also gets its MinWidth set, so the user cannot drag the
        // panel narrower than 234.
        if ( mobilePane.ViewModel is IMeasurementControlPanelViewModel )
        {
          // Force the initial/default size of the SplitPane for the Measurement Control panel to be bigger 
          // so it hides the Measurement Control Charting/Data View by default
          splitPane.Width = MEAS_VERTICAL_SPLITPANE_DEFAULT_WIDTH;
          splitPane.MinWidth = MEAS_VERTICAL_SPLITPANE_DEFAULT_WIDTH;
        }

        NotifyDockManagerOfNewPane( mobilePane );
      }
      else if ( settings.SelectWhenShown )
      {
        NotifyDockManagerOfActivePane( mobilePane );

        // Set selected.
        if ( splitPane.Panes.Any() )
        {
          var tabGroup = splitPane.Panes[0] as TabGroupPane;
          if ( tabGroup != null && tabGroup.Items.Contains( pane ) && tabGroup.SelectedItem != pane )

            tabGroup.SelectedItem = pane;
        }
      }

      // Visibility is set after the pane is placed. Activation of the pane and its view model
      // happens only when SelectWhenShown is set, and the view model is activated only if it is
      // not already active.
      mobilePane.Visibility = Visibility.Visible;
      if ( settings.SelectWhenShown )
      {
        mobilePane.Activate();
        if ( !mobilePane.ViewModel.IsActive )
          mobilePane.ViewModel.Activate();
      }
    }
    
    /// <summary>
    /// Goes through and uses Position enums to find the current <see cref="ContentPane"/> for each of the known <see cref="TabGroupPane"/>.
    /// Builds a <see cref="HashSet"/> with each <see cref="ContentPane"/>. 
    /// </summary>
    /// <returns></returns>
    public HashSet<object> FindAllCurrentlySelectedDockedItems()
    {
      var currentlySelected = new HashSet<object>();

      var splitPanes = FindDockedPanes();
      foreach ( var splitPane in splitPanes )
      {
        // A split pane with no children is skipped. A tab group without a selection adds null to
        // the set.
        if ( splitPane.Panes.Count == 0 ) 
          continue;

        var tabGroup = splitPane.Panes[0] as TabGroupPane;
        if ( tabGroup != null )
          currentlySelected.Add( tabGroup.SelectedItem );
      }

      return currentlySelected;
    }

    public void SelectPaneInParentTab( object pane )
    {
      var splitPanes = FindDockedPanes();
      foreach ( var splitPane in splitPanes )
      {
        if ( splitPane.Panes.Count == 0 )
          continue;

        var tabGroup = splitPane.Panes[0] as TabGroupPane;
        if ( tabGroup != null )
        {
          foreach( var item in tabGroup.Items )
          {
            // Equals is checked against every item of every docked tab group, so a match in any
            // group selects the pane there.
            if ( item.Equals( pane ) )
            {
              tabGroup.SelectedItem = pane;
            }
          }
        }
      }
    }

    private List<SplitPane> FindDockedPanes()
    {
      var panes = new List<SplitPane>();

      AddPane( panes, PaneLocation.DockedLeft );
      AddPane( panes, PaneLocation.DockedRight );
      AddPane( panes, PaneLocation.DockedBottom );
      AddPane( panes, PaneLocation.DockedTop );

      return panes;
    }

    private void AddPane( List<SplitPane> panes, PaneLocation location )
    {
      // During the apocalypse no split pane is collected, so docked-pane scans see an empty list.
      if ( _grimReaper.IsApocalypse )
        return;

      var splitPane = XamDockManagerHelper.FindSplitPaneWithLocation( GetDockingManager( _window ), location );
      if ( splitPane != null )
        panes.Add( splitPane );
    }

    /// <summary>
    /// Attempt to pull <see cref="ContentPane"/> from <see cref="IMobilePane"/>.
    /// </summary>
    /// <param name="mobilePane"></param>
    /// <returns></returns>
    private ContentPane GetContentPaneIfPossible( IMobilePane mobilePane )
    {
      // Panes that do not implement IUtilizeContentPane give null and are treated as not placeable
      // in the layout.
      var winBacked = mobilePane as IUtilizeContentPane;
      return winBacked != null ? winBacked.MyContentPane : null;
    }

    private void CaterToWinformSpecialCasesIfNeeded( IMobilePane mobilePane, bool putInContentPane )
    {
      var winformPane = mobilePane as IWinformMobilePane;
      if ( winformPane != null )
      {
        winformPane.IsHostedInContentPane = putInContentPane;
        CloseWinformsOfSameIdButDifferentType( winformPane );
      }
    }

    private void CloseWinformsOfSameIdButDifferentType( IWinformMobilePane winformPane )
    {
      var newFormPane = winformPane.ViewModel as IFormPane;
      if ( newFormPane == null )
        return;

      Predicate<IWindowViewModel> existingPanePredicate = potentialFormPane =>
      {
        var existingPane = potentialFormPane as IFormPane;
        // Only form panes with an equal FormId and an unequal FormType count, and only the first
        // one found is closed.
        return existingPane != null && 
               existingPane.FormId.Equals( newFormPane.FormId ) && 
               !existingPane.FormType.Equals( newFormPane.FormType );
      };

      var existingFormPane = FindFirst( existingPanePredicate );
      if ( existingFormPane != null )
        existingFormPane.Close();
    }

    private void Float( IMobilePane mobilePane, DockManagerSettings settings )
    {
      if ( _grimReaper.IsApocalypse )
        return;

      // A floating WinForms pane stays inside a ContentPane only when
      // KeepInContentPaneEvenIfFloatingWinform is set.
      CaterToWinformSpecialCasesIfNeeded( mobilePane, putInContentPane: settings.KeepInContentPaneEvenIfFloatingWinform );

      var pane = GetContentPaneIfPossible( mobilePane );      
      if ( pane != null && pane.Parent == null )
      {
        var splitPane = new SplitPane();

        // Set the Initial location on splitpane, remember its not the content pane  
        XamDockManager.SetInitialLocation( splitPane, 
          settings.AllowDocking ? 
            settings.InitialLocation.ToInitialPaneLocation() : InitialPaneLocation.FloatingOnly );

        // The floating size is applied only when the settings give one. Otherwise the dock manager
        // chooses the size.
        if ( settings.DefaultFloatingSize != null )
          XamDockManager.SetFloatingSize( splitPane, settings.DefaultFloatingSize.Value );

        pane.AllowClose = settings.AllowClose;
        pane.AllowDocking = settings.AllowDocking;
        pane.AllowDockingInTabGroup = settings.AllowDocking;
        pane.AllowInDocumentHost = settings.AllowInDocumentHost;
        pane.AllowFloatingOnly = settings.AllowFloating;
        splitPane.Panes.Add( pane );
        DockManager.Panes.Add( splitPane );
        NotifyDockManagerOfNewPane( mobilePane );
      }
      else if ( settings.SelectWhenShown)
        NotifyDockManagerOfActivePane( mobilePane );
      
      mobilePane.Visibility = Visibility.Visible;
      if ( settings.SelectWhenShown )
      {
        mobilePane.Activate();
        if ( !mobilePane.ViewModel.IsActive )
          mobilePane.ViewModel.Activate();
      }
    }
        
    private void DockInDocumentWindow( IMobilePane mobilePane, DockManagerSettings settings )
    {
      // Document panes never check for the apocalypse here. DocumentTabPane returns null during
      // the apocalypse, which would cause a NullReferenceException below.
      CaterToWinformSpecialCasesIfNeeded( mobilePane, putInContentPane: true );

      ContentPane pane = GetContentPaneIfPossible( mobilePane );
      IEnumerable<IMobilePane> replacable = null;
      bool found = false;
      IMobilePane panestobedeactiviated = null;

      if ( pane != null )
      {
        if ( pane.Parent == null )
        {
          pane.AllowClose = settings.AllowClose;
          pane.AllowDocking = settings.AllowDocking;
          pane.AllowDockingInTabGroup = settings.AllowDocking;
          pane.AllowInDocumentHost = settings.AllowInDocumentHost;
          pane.AllowFloatingOnly = settings.AllowFloating;

          if ( !DocumentTabPane.Items.Contains( pane ) )
          {
            // A view model whose ReplacesViewsOfSameOrder is set takes the tab position of the
            // visible pane with the same DockOrder that sits furthest right. That pane is removed
            // further down.
            replacable = FindReplacablePanesWithSameDockingOrder( mobilePane.ViewModel );
            int insertIdx = -1;
            if ( replacable.Count() > 0 )
            {
              var replaceableVisible = replacable.Where( p => p.Visibility == Visibility.Visible );
              panestobedeactiviated = replaceableVisible.OrderBy( p => FindDocumentTabPaneIndex(p.ViewModel ) ).LastOrDefault();
              if ( panestobedeactiviated != null )
              {
                insertIdx = FindDocumentTabPaneIndex( panestobedeactiviated.ViewModel );
              }
            }
            // When no pane is replaced, the insertion index comes from DockOrder ordering.
            // Example: tabs with orders 1, 2 and 5, none of which allow docking, and a new order
            // of 3 gives index 2.
            if ( insertIdx < 0 )
            {
              insertIdx = GetDocumentTabPaneInsertionIndex( mobilePane.ViewModel );
            }

            DocumentTabPane.Items.Insert( insertIdx, pane );
            NotifyDockManagerOfNewPane( mobilePane );
          }
          else
          {
            found = true;
          }
        }
        else if ( pane.Parent != null )
        {
          if ( DocumentTabPane.Items.Contains( pane ) )
          {
            found = true;
          }
          // A pane that is already placed still works out which pane to replace. The removal runs
          // only when the pane was not found in the document tab group.
          replacable = FindReplacablePanesWithSameDockingOrder( mobilePane.ViewModel );
          if ( replacable.Count() > 0 )
          {
            var replaceableVisible = replacable.Where( p => p.Visibility == Visibility.Visible );
            panestobedeactiviated = replaceableVisible.OrderBy( p => FindDocumentTabPaneIndex( p.ViewModel ) ).LastOrDefault();
          }
        }
      }

      mobilePane.Visibility = Visibility.Visible;
      if ( settings.SelectWhenShown )
      {
        mobilePane.Activate();     
        if ( !mobilePane.ViewModel.IsActive )
          mobilePane.ViewModel.Activate();
      }

      // Removing the replaced pane happens after the new pane is shown and activated. Its view
      // model is deactivated without closing, and only its tab is removed.
      if ( replacable != null && replacable.Count() > 0 && !found && panestobedeactiviated != null )
      {
        panestobedeactiviated.ViewModel.Remote.Deactivate( false );
        var pancontent = GetContentPaneIfPossible( panestobedeactiviated );
        if ( pancontent != null )
        {
          DocumentTabPane.Items.Remove( pancontent );
        }
      }
    }

    private IEnumerable<IMobilePane> FindReplacablePanesWithSameDockingOrder( object viewModel )
    {
      var replaceable = new List<IMobilePane>();
      if ( viewModel is IHaveDockingPrecedence && ( viewModel as IHaveDockingPrecedence ).ReplacesViewsOfSameOrder )
      {
        var myVm = (viewModel as IHaveDockingPrecedence);

        foreach (var vm in _viewModelToPaneMap.ViewModels)
        {
          if (vm != viewModel)
          {
            var otherVm = vm as IHaveDockingPrecedence;
            if (otherVm != null && otherVm.DockOrder == myVm.DockOrder)
            {
              // A pane with the same associated element key is returned on its own, even while
              // docking notifications are suspended, and the rest of the candidates are dropped.
              if (myVm.AssociatedElementKey != null &&
                  otherVm.AssociatedElementKey != null &&
                  myVm.AssociatedElementKey.Equals(otherVm.AssociatedElementKey))
                return new List<IMobilePane>() { _viewModelToPaneMap.GetMobilePane(vm, context : null)  };

              // While docking notifications are suspended, panes with the same DockOrder but a
              // different key are not collected for replacement.
              if (!SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.AllDockingNotifications))
              {
                var pane = _viewModelToPaneMap.GetMobilePane(vm, context : null);
                replaceable.Add(pane);
              }
            }
          }
        }
      }
      return replaceable;
    }

    private int GetDocumentTabPaneInsertionIndex( IWindowViewModel viewModel )
    {
      // An entry is null wherever a tab item is not a ContentPane or is not mapped to any view
      // model.
      var viewModelsInOrder = GetViewModelsInMainDocumentPaneInOrder(); // May contain nulls
      int insertIdx = 0;

      foreach ( var pair in viewModelsInOrder )
      {
        if ( pair != null && pair != viewModel )
        {
          var panHasDockingPermission = pair.View.AllowDocking;
          // Counting stops at the first tab whose DockOrder is higher and which does not allow
          // docking. Tabs that allow docking are always counted past. The pane itself and null
          // entries are skipped and not counted.
          if ( pair.ViewModel.DockOrder > viewModel.DockOrder && !panHasDockingPermission )
            break;
          ++insertIdx;
        }
      }
      return insertIdx;
    }

    private int FindDocumentTabPaneIndex( IWindowViewModel viewModel )
    {
      var viewModels = GetViewModelsInMainDocumentPaneInOrder();
      var foundInList = viewModels.FirstOrDefault( x => x != null && x.ViewModel.Equals( viewModel ) );
      if ( foundInList != null )
        return Array.IndexOf( viewModels, foundInList );
      return -1;
    }

    private ViewModelViewPair[] GetViewModelsInMainDocumentPaneInOrder()
    {      
      // The array has one slot per document tab item, indexed by tab position, so the indexes line
      // up with DocumentTabPane.Items.
      var inOrder = new ViewModelViewPair[ DocumentTabPane.Items.Count ];
      var panesMappedToIndex = GetContentPanesMappedToTheirIndex();

      foreach ( var viewModel in _viewModelToPaneMap.ViewModels )
      {        
        var pane = _viewModelToPaneMap.GetMobilePane( viewModel, null ) as IUtilizeContentPane;

        if ( pane != null && panesMappedToIndex.ContainsKey( pane.MyContentPane ) )
        {
          var content = pane.MyContentPane;
          inOrder[panesMappedToIndex[ content ] ] = new ViewModelViewPair( content, viewModel );
        }
      }
      return inOrder;
    }

    private Dictionary<ContentPane, int> GetContentPanesMappedToTheirIndex()
    {
      var mapping = new Dictionary<ContentPane, int>();
      for ( int index = 0; index < DocumentTabPane.Items.Count; ++index )
      {
        var contentPane = DocumentTabPane.Items[index] as ContentPane;
        if ( contentPane != null )
          mapping.Add( contentPane, index );
      }
      return mapping; 
    }

    /// <summary>
    /// Creates a <see cref="WpfMobilePane"/> for the view located for the root model.
    /// Stores it in <see cref="ViewModelToMobilePaneMap"/> together with the context.
    /// </summary>
    private IMobilePane CreateMobilePaneForViewModel( IWindowViewModel rootModel, object context, DockManagerSettings settings )
    {
      // A view that is not a ContentPane gets wrapped in a new ContentPane, which is removed from
      // the dock manager when it closes.
      var view = EnsureDockWindow( ViewLocator.LocateForModel( rootModel, null, context ) );
      _formsHelper.BindViewToViewModel( rootModel, view );

      AttachEventsToContentPane( view );

      // The header is removed when the settings hide it, and always in the performance manager.
      if ( !settings.ShouldDisplayHeader || ApplicationState.IsPerformanceManager )       
        view.Template = InfragisticsHeaderPresenterHelper.MakeHeaderlessTemplate();
      
      var mobilePane = new WpfMobilePane( rootModel, view, _grimReaper );
      // The pane is stored under the caller's context, and the grim reaper callback is subscribed
      // so the map entry is removed once the pane has been reaped.
      _viewModelToPaneMap.AddMobilePane( rootModel, mobilePane, context: context );
      _grimReaper.SubscribeForFuneralInvitation( mobilePane, ReapDoomedMobilePane );
      return mobilePane;
    }    

    private void ReapDoomedMobilePane( object doomedPane )
    {
      var pane = doomedPane as IMobilePane;
      // Removal uses a null context. A pane that was stored under a non-null context may therefore
      // fail this check and be logged as not found.
      if ( pane != null && _viewModelToPaneMap.ContainsKey( pane.ViewModel, null ) )
        _viewModelToPaneMap.RemoveMobilePane( pane.ViewModel, null );
      else
        Foundation.TelnetLog.Fail( "Tried to clean up an IMobilePane which couldn't be found." );      
    }

    /// <summary>
    /// Each handler attached here is detached again in OnContentPaneClosing, so that a closed pane
    /// keeps no static handlers.
    /// </summary>
    public static void AttachEventsToContentPane( ContentPane view )
    {
      if ( view != null )
      {
        // Options menu. view_OptionsMenuOpening clears the menu items, so it is subscribed only
        // where no custom menu replaces them.
        if ( view.DataContext is IHaveCustomMenu )
          view.OptionsMenuOpening += OptionsMenuOpening;
        else
          view.OptionsMenuOpening += view_OptionsMenuOpening;

        // Handle closing/closed
        view.Closing += OnContentPaneClosing;

        view.ExecutingCommand += _contentPane_ExecutingCommand;
      }
    }

    private static void OnContentPaneClosing( object sender, PaneClosingEventArgs e )
    {
      // The sender is assumed to be a ContentPane, and it is not null-checked.
      var pane = sender as ContentPane;

      if ( pane.DataContext is IHaveCustomMenu )
          pane.OptionsMenuOpening -= OptionsMenuOpening;

      pane.Closing -= OnContentPaneClosing;
      pane.ExecutingCommand -= _contentPane_ExecutingCommand;
      pane.OptionsMenuOpening -= view_OptionsMenuOpening;
    }    

    /// <summary>
    /// Captures the commands of a ContentPane and cancels the unsupported ones.
    /// For more look into  part 8 of this article: http://es2.infragistics.com/forums/p/34118/263239.aspx#263239
    /// </summary>
    private static void _contentPane_ExecutingCommand( object sender, ExecutingCommandEventArgs e )
    {
      // next comparison will prevent ArgumentExceptions upon saving layout, which would happen any time the "undock"
      // button was present but window wasn't floatable.
      if ( e.Command.Name == "ToggleDockedState" )
        e.Cancel = true;
    }

    /// <summary>
    /// Clears the items of the options menu of a <see cref="ContentPane"/>.
    /// </summary>
    private static void view_OptionsMenuOpening( object sender, PaneOptionsMenuOpeningEventArgs e )
    {
      e.Items.Clear();
    }


    private IMobilePane FindOrCreate( Winforms.Control content )
    {
      var vm = content as IWindowViewModel;
      if ( vm == null )
      {
        TelnetLog.Fail( "Can only show window view models." );
        return null;
      }

      var mobilePane = FindPaneContainingControl( content );
      if ( mobilePane == null )
      {
        mobilePane = _formsHelper.WrapControlInMobilePane( content );
        _viewModelToPaneMap.AddMobilePane( vm, mobilePane, context: null );
        _grimReaper.SubscribeForFuneralInvitation( mobilePane, ReapDoomedMobilePane );
      }

      return mobilePane;
    }
    
    /// <summary>
    /// Scans all of the mapped <see cref="IMobilePane"/> to find a match for <see cref="Winforms.Control"/> based on having the same view, or a matching <see cref="VM"/> type.
    /// </summary>
    /// <param name="content"></param>
    /// <returns></returns>
    private IMobilePane FindPaneContainingControl( Winforms.Control content )
    {
      var contentFormBase = content as IHProFormBase;      
      
      foreach ( var viewModel in _viewModelToPaneMap.ViewModels )
      {
        // A form base matches on an equal FormId and FormType, so another instance of the same
        // form reuses the existing pane. Reference or Equals identity also counts as a match.
        bool formBaseTypeMatches = contentFormBase != null && this.ViewModelMatchesFormBase( viewModel, contentFormBase );
        bool pointToSameView     = object.Equals( viewModel, content );

        if ( formBaseTypeMatches || pointToSameView )
          return _viewModelToPaneMap.GetMobilePane( viewModel, null );
      }

      return null;
    }

    private bool ViewModelMatchesFormBase( object viewModel, IHProFormBase formbase )
    {
      var viewModelFormBase  = viewModel as IHProFormBase;
      return viewModelFormBase != null && ( ( formbase.FormId.Equals( viewModelFormBase.FormId ) ) &&
                                              ( formbase.FormType.Equals( viewModelFormBase.FormType ) ) );
    }
      
    private Window GetParentWindow( Window window )
    {
      Window retVal = _window ?? ( Application.Current != null ? Application.Current.MainWindow : null );
      // Null is returned when the candidate is the window that was passed in, which keeps a window
      // from being treated as its own parent.
      if ( retVal == window )      
        return null;
  
      return retVal;
    }

    private XamDockManager GetDockingManager( Window window = null )
    {
      var dockManager = _dockManager;
      // With no injected dock manager, the one found in the parent window's visual tree is used,
      // and its theme and presenter margin are set again on every such call, because the found
      // instance is never cached in _dockManager.
      if ( dockManager == null )
      {
        var parentWindow = GetParentWindow( window );
        if ( parentWindow != null )
        {
          dockManager = parentWindow.VisualTree().FindChild<XamDockManager>();
          // An empty _customTheme leads to GetMetroDarkTheme being called again, and that call
          // registers the custom theme once more.
          dockManager.Theme = string.IsNullOrEmpty( _customTheme ) ? GetMetroDarkTheme() : _customTheme;

          var contentPresenter = dockManager.VisualTree().FindChild<ContentPresenter>();
          if ( contentPresenter != null )          
            contentPresenter.Margin = new Thickness( 0, -4, 0, 0 );
         }
       }

      // When neither an injected dock manager nor a parent window is available, this throws, so
      // every caller of DockManager or GetDockingManager has to expect InvalidOperationException.
      if ( dockManager == null )
        throw new InvalidOperationException( "Unable to retrieve a docking manager, you are probably trying to access window stuff while the app is closing" );

      return dockManager;
    }

    public XamDockManager DockManager 
    { 
      get { return GetDockingManager( window: null ); } 
    }

    #region Notification Stuff

    /// <summary> Notifies the docking manager that a new pane was added. </summary>
    public void NotifyDockManagerOfNewPane( IMobilePane mobilePane )
    {
      if ( _grimReaper.IsApocalypse )
        return;

      // Notifications are sent only when the dock manager is a NewPaneNotifyingXamDockManager.
      // Otherwise nothing is notified.
      var dock = GetDockingManager() as NewPaneNotifyingXamDockManager;
      if ( dock != null )
        dock.FireNewPaneEvent( mobilePane.ViewModel );
    }

    /// <summary> Makes the pane visible and notifies the docking manager that it was activated. </summary>
    public void NotifyDockManagerOfActivePane( IMobilePane mobilePane )
    {
      if ( _grimReaper.IsApocalypse )
        return;

      // The pane is made visible before the activation notification is fired.
      mobilePane.Visibility = Visibility.Visible;
      var dock = GetDockingManager() as NewPaneNotifyingXamDockManager;
      if ( dock != null )
        dock.FirePaneActivatedEvent( mobilePane.ViewModel );        
    }
  
    #endregion Notification Stuff

    private DocumentContentHost DocumentHost
    {
      get
      {
        // The document host is looked up once and then cached. During the apocalypse the lookup is
        // skipped and a cached or null value is returned.
        if ( _documentHost == null && !_grimReaper.IsApocalypse  )
          _documentHost = DockManager.VisualTree().FindChild<DocumentContentHost>();

        return _documentHost;
      }
    }

    private TabGroupPane DocumentTabPane
    {
      get
      {
        // The document tab group is created on first use, placed in a new split pane inside the
        // document host, and then cached. It is null if it is first requested during the
        // apocalypse.
        if ( _documentTabPane == null && !_grimReaper.IsApocalypse )
        {
          var splitPane = new SplitPane();
          _documentTabPane = new TabGroupPane();
          splitPane.Panes.Add( _documentTabPane );
          DocumentHost.Panes.Add( splitPane );
        }

        return _documentTabPane;
      }
    }

    private class ViewModelViewPair
    {
      public ViewModelViewPair( ContentPane view, IWindowViewModel viewModel )
      {
        View = view;
        ViewModel = viewModel;
      }

      public ContentPane View { get; private set; }
      public IWindowViewModel ViewModel { get; private set; }
    }

    #endregion Private Methods 

    #region Static Stuff

    public static ContentPane EnsureDockWindow( object view )
    {
      var pane = view as ContentPane;
      if ( pane == null )
      {
        pane = CreateNewContentPane();
        pane.Content = view;
      }
      return pane;
    }

    /// <summary>
    /// ContentPane which is removed from the docking manager when it is closed.
    /// </summary>
    public static ContentPane CreateNewContentPane()
    {
      // RemovePane takes a closed pane out of the layout instead of hiding it, so showing it again
      // places it anew, because it has no parent.
      var pane = new ContentPane 
      { 
        CloseAction = PaneCloseAction.RemovePane 
      };

      // The pane is marked as generated, so Caliburn.Micro treats it as a view it created itself.
      pane.SetValue( Caliburn.Micro.View.IsGeneratedProperty, true );

      return pane;
    }
    
    public static void OptionsMenuOpening( object sender, PaneOptionsMenuOpeningEventArgs e )
    {
      // The pane's DataContext is read without a null check on the pane, so the original source
      // must be a ContentPane.
      var pane = e.OriginalSource as ContentPane;
      var menu = pane.DataContext as IHaveCustomMenu;
      if ( menu != null )
      {
        IList<object> existingItems = null;
        // Only existing MenuItem entries are passed to the custom menu. It receives null when the
        // menu starts out empty.
        if ( e.Items.Count > 0 )
            existingItems = e.Items.OfType<System.Windows.Controls.MenuItem>().ToList<object>();
        
        var newItems = menu.GetMenuItems( existingItems ); 

        e.Items.Clear();
        foreach ( var newItem in newItems )
          e.Items.Add( newItem );
      }
    }

    private static class XamDockManagerHelper
    {
      public static PaneLocation GetSplitPaneLocation( SplitPane pane )
      {
        return XamDockManager.GetPaneLocation( pane );
      }

      public static SplitPane FindSplitPaneWithLocation( XamDockManager dockManager, PaneLocation location )
      {
        return dockManager.Panes.FirstOrDefault( p => GetSplitPaneLocation( p ) == location );
      }

      public static IEnumerable<SplitPane> FindSplitPanesWithLocation( XamDockManager dockManager, PaneLocation location )
      {
        var matchingPanes = dockManager.Panes.Where( splitPane => GetSplitPaneLocation( splitPane ) == location );
        return matchingPanes;
      }

      public static SplitPane FindSplitPaneWithLocationOrCreate( XamDockManager dockManager, PaneLocation location )
      {
        var splitPane = FindSplitPaneWithLocation( dockManager, location );
        if ( splitPane != null )
          return splitPane;

        splitPane = new SplitPane();
        XamDockManager.SetInitialLocation( splitPane, location.ToInitialPaneLocation() );
        // A new left or right split pane starts 300 wide, and a new bottom pane starts 250 high.
        // Top and any other locations keep the default size.
        switch ( location )
        {
          case PaneLocation.DockedLeft:
          case PaneLocation.DockedRight:
            splitPane.Width = VERTICAL_SPLITPANE_DEFAULT_WIDTH;
            break;
          case PaneLocation.DockedBottom:
            splitPane.Height = HORIZONTAL_SPLITPANE_DEFAULT_HEIGHT;
            break;
        }
        return splitPane;
      }

      public static TabGroupPane FindTabGroupPane( DependencyObject parent )
      {
        TabGroupPane tabGroupPane;
        parent.VisualTree().TryFindChild( out tabGroupPane );
        return tabGroupPane;
      }
    }
        
    #endregion Static Stuff
  }
}
