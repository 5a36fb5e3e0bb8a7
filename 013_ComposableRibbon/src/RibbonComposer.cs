/*
 * Builds and maintains an Infragistics XamRibbon from view models whose public methods and
 * properties carry RibbonCompositionAttribute. Add reads those attributes into RibbonItemModel
 * objects, and Compose creates the tabs, groups and tools for any item not composed before.
 * AddTabToRibbon then registers the view model against each tab and inserts the tab in enum order.
 * Release, reached directly or through the grim reaper's funeral callback, unregisters a view
 * model and hides its tab once no view model holds it. The state machine's Login mode and the
 * event aggregator's FileClearEvent reset the ribbon and clear gallery items.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Extensions;
using Foundation.Interfaces;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.Themes;
using ModeManager;
using Utilities;

namespace ComposableRibbon
{
    /// <summary>
    /// Listens to mode-entered messages only for Login (see the constructor's subscription) and to
    /// FileClearEvent through the event aggregator.
    /// </summary>
    public class RibbonComposer : IRibbonComposer, IHandleModeChanged<IModeEnteredMessage>, IHandle<FileClearEvent>
    {
        #region Fields

        private readonly ModeBindingProvider _modeBindingProvider;
        private readonly IGroupVisibilityBinder _groupVisibilityBinder;

        private readonly XamRibbon _ribbon;

        /// <summary>
        /// Every tab item ever created, keyed by its enum value. Entries stay here after Release
        /// takes the tab off the ribbon, so a later Add reuses the same RibbonTabItem and its
        /// bindings.
        /// </summary>
        private readonly Dictionary<RibbonTabs, RibbonTabItem> _tabs;
        /// <summary>
        /// One RibbonGroup per (tab, group) pair, so the same group enum can exist separately under
        /// several tabs.
        /// </summary>
        private readonly Dictionary<GroupKey, RibbonGroup> _groups;
        /// <summary>
        /// View models currently holding each tab on the ribbon. A tab's entry is removed as soon
        /// as its list becomes empty, so a present key always has at least one view model.
        /// </summary>
        private readonly Dictionary<RibbonTabs, List<object>> _registeredViewModels;
        /// <summary>
        /// Items whose tools have already been built, mapped to the type of the view model that
        /// first supplied them. Add checks this with ContainsKey, so a known item only registers
        /// the view model on its tabs and is not composed again.
        /// </summary>
        private readonly Dictionary<RibbonItemModel, Type> _addedRibbonItemModels;

        private readonly GalleryManager _galleryManager;
        private readonly IRibbonContextManager _updateManager;
        private readonly IActionRouterFactory _subItemWrapper;

        private IEventAggregator _events;
        private readonly IStateMachine _stateMachine;
        private readonly IDebugToolsPreferences _preferences;
        private readonly IGrimReaper _grimReaper;

        #endregion

        #region Constructors

        public RibbonComposer(ModeBindingProvider modeBindingProvider, IGroupVisibilityBinder visibilityBinder,
            IRibbonContextManager updateManager, IActionRouterFactory subItemWrapper, IEventAggregator events,
            IStateMachine stateMachine, IDebugToolsPreferences preferences, IGrimReaper grimReaper)
        {
            // The visibility binder is not in this check, so a null one only fails later when a
            // group binding is set or removed.
            GuardClause.Confirm("Ribbon composer is missing some required parameter.", modeBindingProvider, updateManager,
                subItemWrapper, events, stateMachine, preferences, grimReaper);

            // The ribbon is created before anything else because the theme, application menu and
            // footer setup below all write to it.
            _ribbon = new XamRibbon();

            _updateManager = updateManager;
            _subItemWrapper = subItemWrapper;
            _events = events;
            _stateMachine = stateMachine;
            _preferences = preferences;
            _grimReaper = grimReaper;

            // Subscribing to the state machine for Login delivers Handle(IModeEnteredMessage), and
            // the aggregator subscription delivers Handle(FileClearEvent).
            _events.Subscribe(this);
            _stateMachine.Subscribe(this, FunctionalityModes.Login);

            try
            {
                var dictionary = new ResourceDictionary();
                // The theme dictionary is loaded by pack URI from the application assembly named
                // in TeltaNexStrings and registered with the ThemeManager under a custom name
                // before the ribbon uses that name.
                var uriString = string.Format("pack://application:,,,/{0};component/Resources/Themes/RibbonMetroDark.xaml",
                    TeltaNexStrings.AppAssemblyName);
                dictionary.Source = new Uri(uriString, UriKind.RelativeOrAbsolute);
                ThemeManager.Register("CustomRibbonTheme", "Ribbon", dictionary);
                _ribbon.Theme = "CustomRibbonTheme";
            }
            catch(Exception e)
            {
                // Any failure while loading or registering the theme shows the exception text and
                // falls back to a built-in theme name, so construction still completes.
                MessageBox.Show(e.ToString());
                _ribbon.Theme = "Office2k7Black";
            }

            _ribbon.ApplicationMenu = new ApplicationMenu() { Caption = "File" };

            // Must follow the ApplicationMenu assignment, since the footer toolbar is set on that
            // menu.
            SetupApplicationMenuFooter();

            _ribbon.QuickAccessToolbar.Visibility = Visibility.Collapsed;

            _tabs = new Dictionary<RibbonTabs, RibbonTabItem>();
            _groups = new Dictionary<GroupKey, RibbonGroup>();
            _registeredViewModels = new Dictionary<RibbonTabs, List<object>>();
            _addedRibbonItemModels = new Dictionary<RibbonItemModel, Type>();

            // Applies the XamRibbonStyle from the shared resource dictionary; the as-cast leaves
            // the style null if the resource is not a Style.
            _ribbon.Style = WpfThemesResource.Kaxaml["XamRibbonStyle"] as Style;

            _modeBindingProvider = modeBindingProvider;
            _groupVisibilityBinder = visibilityBinder;
            _galleryManager = new GalleryManager();
        }

        /// <summary>
        /// Fills the application menu footer: in Performance Manager mode, two icon buttons, then
        /// the version label.
        /// </summary>
        private void SetupApplicationMenuFooter()
        {
            _ribbon.ApplicationMenu.FooterToolbar = new ApplicationMenuFooterToolbar();

            // Freezing the brush makes it read-only, which lets WPF share it without change
            // tracking.
            var grayColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 226, 226, 224));
            grayColor.Freeze();

            var label = new System.Windows.Controls.Label
            {
                Content = "Version " + System.Windows.Forms.Application.ProductVersion,
                Foreground = grayColor,
                FontSize = 11,
                FontFamily = new FontFamily("Segoe UI")
            };
            // The fixed left margin pushes the version text to the right within the footer.
            label.Margin = new Thickness(395, 0, 0, 0);

            if (ApplicationState.IsPerformanceManager)
            {
                // MakeFooterButton adds each button to the footer itself, so these buttons come
                // before the version label added at the end.
                Button youtube = MakeFooterButton("socialYoutube24.png");
                youtube.Click += this.youtube_Click;

                Button hiQnet = MakeFooterButton("socialHiQnet24.png");
                hiQnet.Click += this.hiQnet_Click;
            }

            _ribbon.ApplicationMenu.FooterToolbar.Items.Add(label);
        }

        private Button MakeFooterButton(string imageName)
        {
            // Footer icons always load from the program assembly, whichever application assembly
            // the theme came from.
            string uriString = string.Format("pack://application:,,,/{0};component/Resources/SmallIcons/{1}",
                "PMShell", imageName);

            // Builds a 24 by 24 button with no padding whose content is the icon inside a
            // horizontal StackPanel, adds it to the footer and returns it so the caller can attach
            // a click handler.
            var image = new Image();
            image.Source = new BitmapImage(new Uri(uriString, UriKind.RelativeOrAbsolute));

            var subStackPanel = new StackPanel();
            subStackPanel.Orientation = Orientation.Horizontal;
            subStackPanel.Children.Add(image);

            var button = new Button();
            button.Height = 24;
            button.Width = 24;
            button.Margin = new Thickness(5, 0, 5, 0);
            button.Padding = new Thickness(0);
            button.Content = subStackPanel;
            _ribbon.ApplicationMenu.FooterToolbar.Items.Add(button);

            return button;
        }

        /// <summary>
        /// Opens a fixed web address with the system's default handler through Process.Start.
        /// </summary>
        private void hiQnet_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(@"http://hiqnet.vendor.example/");
        }

        private void youtube_Click(object sender, RoutedEventArgs e)
        {
            // Same as hiQnet_Click, with a different fixed address.
            Process.Start(@"http://www.youtube.com/user/VendorChannel");
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Null when no tab is selected or the selected tab is not one this composer created.
        /// </summary>
        public RibbonTabs? CurrentlySelectedTab
        {
            get
            {
                return FindCurrentRibbonTab();
            }
        }

        /// <summary>
        /// Linear search over the created tabs, comparing each with the ribbon's selected tab
        /// through Equals.
        /// </summary>
        private RibbonTabs? FindCurrentRibbonTab()
        {
            var currentTab = _ribbon.SelectedTab;
            foreach(var tab in _tabs.Keys)
            {
                if(_tabs[tab].Equals(currentTab))
                    return tab;
            }

            return null;
        }

        /// <summary>
        /// Registers a view model on every tab its attributed members name. Items already composed
        /// only add the view model to their tabs. New items are composed first, then either placed
        /// in the application menu or have their tabs registered and shown.
        /// </summary>
        public void Add(object viewModel)
        {
            IEnumerable<RibbonItemModel> ribbonData = GetRibbonItemsFromAttributes(viewModel, _galleryManager);
            var ribbonItems = new List<RibbonItemModel>();
            foreach(RibbonItemModel item in ribbonData)
            {
                // An item seen before already has its tools, so only the tab registrations are
                // needed for this view model.
                if(_addedRibbonItemModels.ContainsKey(item))
                {
                    foreach(RibbonTabs tab in item.Tabs)
                        AddTabToRibbon(tab, viewModel);
                }
                else
                    ribbonItems.Add(item);
            }

            // Compose must run before the loop below because AddTabToRibbon reads _tabs[tab],
            // which BuildTabsFromRibbonData fills.
            Compose(ribbonItems, viewModel);

            // Application-menu items are skipped by Compose and so never enter
            // _addedRibbonItemModels; this is the only place they are inserted.
            foreach (RibbonItemModel item in ribbonItems)
            {
                if (item.IsInApplicationMenu)
                    AddItemToApplicationMenu(item, _ribbon.ApplicationMenu);
                else
                {
                    foreach (RibbonTabs tab in item.Tabs)
                        AddTabToRibbon(tab, viewModel);
                }
            }

            // When the reaper reports the view model as doomed,
            // ClearDoomedViewModelFromRegistration releases it from every tab it holds.
            _grimReaper.SubscribeForFuneralInvitation(viewModel, ClearDoomedViewModelFromRegistration);
        }

        /// <summary>
        /// Like Add(object), but the view model is registered and shown only for the given tab.
        /// Tools are still built on all of each new item's tabs. Application-menu items are not
        /// placed, and no funeral subscription is made, so this registration is cleared only
        /// through Release.
        /// </summary>
        public void Add(RibbonTabs tab, object viewModel)
        {
            IEnumerable<RibbonItemModel> ribbonData = GetRibbonItemsFromAttributes(viewModel, _galleryManager);
            var ribbonItems = new List<RibbonItemModel>();
            foreach(RibbonItemModel item in ribbonData)
            {
                if(_addedRibbonItemModels.ContainsKey(item))
                {
                    foreach(RibbonTabs tabToAddTo in item.Tabs)
                    {
                        if(tabToAddTo.Equals(tab))
                            AddTabToRibbon(tabToAddTo, viewModel);
                    }
                }
                else
                    ribbonItems.Add(item);
            }

            Compose(ribbonItems, viewModel);

            foreach(RibbonItemModel item in ribbonItems)
            {
                foreach(RibbonTabs tabToAddTo in item.Tabs)
                {
                    if(tabToAddTo.Equals(tab))
                        AddTabToRibbon(tabToAddTo, viewModel);
                }
            }
        }

        /// <summary>
        /// Remove a viewmodel from being registered.
        /// However all of its ribbon items will remain if any other viewmodels
        /// remain registered under each tab that they appear.
        /// 
        /// If all viewmodels for a given tab are cleared their tab is removed.
        /// This only applies for non-contextual tabs as we still want contextual
        /// tabs to be clickable but not visible.
        /// </summary>
        private void ClearDoomedViewModelFromRegistration(object doomedViewModel)
        {
            // ToList takes a snapshot first because Release can remove keys from
            // _registeredViewModels, and changing a Dictionary while enumerating it throws
            // InvalidOperationException.
            var tabsToClear = _registeredViewModels.Where(keyValuePair => keyValuePair.Value.Contains(doomedViewModel))
                                                   .Select(keyValuePair => keyValuePair.Key)
                                                   .ToList();

            foreach(RibbonTabs tab in tabsToClear)
                Release(tab, doomedViewModel);
        }

        /// <summary>
        /// Unregisters one view model from one tab. A tab with no registrations is ignored. When
        /// the last view model leaves, a normal tab item is taken off the ribbon but kept in _tabs;
        /// a contextual tab's whole group is removed from the ribbon.
        /// </summary>
        public void Release(RibbonTabs tab, object viewModel)
        {
            // Asserts only report through the log; execution continues either way.
            TelnetLog.Assert(_tabs.ContainsKey(tab), "tab has not been created yet");

            if(!_registeredViewModels.ContainsKey(tab))
                return;
            
            TelnetLog.Assert(_registeredViewModels[tab].Contains(viewModel));

            _registeredViewModels[tab].Remove(viewModel);
            if(_registeredViewModels[tab].Count == 0)
            {
                _registeredViewModels.Remove(tab);

                // we don't remove them completely cause they will just get re-added in most cases,
                // however, we must clear contextual tabs no matter what, cause a contextual tab
                // should only be visible in a given mode
                if(IsContextualTab(tab))
                {
                    // Contextual groups are keyed by the tab enum's name, matching the key
                    // AddTabToRibbon gives the ContextualTabGroup.
                    var key = tab.ToString();

                    TelnetLog.Assert(_ribbon.ContextualTabGroups.ContainsKey(key));
                    _ribbon.ContextualTabGroups.Remove(key);
                    
                    // the abolution of a contextual tabs may have deselected their tab,
                    // but we still want the user to have a tab selected
                    if(_ribbon.SelectedTab == null && _ribbon.Tabs.Any())
                        _ribbon.SelectedTab = _ribbon.Tabs[0];
                }
                else
                    _ribbon.Tabs.Remove(_tabs[tab]);
            }
        }

        /// <summary>
        /// Update the items of a given menu tool(overflow button)
        /// so that their actions will point to the passed view model
        /// methods instead of the original view model methods.
        /// </summary>
        /// <namespace name="items">Item caption and icon name of menu items</namespace>
        /// <namespace name="action">Holder of new view model that will be acted on and name of method that will act on it </namespace>
        /// <namespace name="menuGroup">Group to which menu belongs</namespace>
        /// <namespace name="menuCaption">Caption of menu (overflow button)</namespace>
        public void ReplaceMenuItems<T>(IEnumerable<T> items, Action<T> action, RibbonGroups menuGroup, string menuCaption)
            where T : class
        {
            // The same RibbonGroups value can exist under several tabs, so every matching GroupKey
            // is visited and menus in all of them are updated.
            IEnumerable<GroupKey> allKeys = _groups.Keys.Where(o => o.Group.Equals(menuGroup));
            foreach(var key in allKeys)
            {
                RibbonGroup group = _groups[key];
                if(!group.HasItems)
                    continue;

                // Only menu tools whose Caption equals menuCaption are changed; other controls and
                // menus are skipped.
                foreach(Control innerControl in group.Items)
                {
                    var menu = innerControl as MenuToolBase;
                    if(menu == null || !menu.Caption.Equals(menuCaption))
                        continue;

                    // The items are wrapped again for each matching menu, pointing at action's
                    // target object and method, so calls go to the new view model.
                    var wrappedItems =
                        _subItemWrapper.WrapSubItemsInActionRouter(items.ToArray(), action.Target, action.Method);

                    // If the wrapper returns null the menu keeps its current items.
                    if(wrappedItems != null)
                        menu.ItemsSource = wrappedItems;
                }
            }
        }

        /// <summary>
        /// Tabs that were never created are ignored and the selection stays unchanged.
        /// </summary>
        public void SelectTab(RibbonTabs tab)
        {
            if(_tabs.ContainsKey(tab))
                _ribbon.SelectedTab = _tabs[tab];
        }

        /// <summary>
        /// Returns the first Control in the (tab, group) whose Name equals name, or null if the
        /// group does not exist or nothing matches. Combo boxes can be found here by their item
        /// Content (see AddRibbonToolForItem).
        /// </summary>
        public Control FindControl(RibbonTabs tab, RibbonGroups group, string name)
        {
            var key = new GroupKey(tab, group);
            if(!_groups.ContainsKey(key))
                return null;

            return _groups[key].Items.OfType<Control>().FirstOrDefault(control => control.Name == name);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Exposes the composed ribbon to the host view.
        /// </summary>
        public XamRibbon Ribbon
        {
            get { return _ribbon; }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Acts only when the state machine is in Login mode. It then deselects and collapses every
        /// tab, hides contextual groups and the quick access toolbar, minimizes the ribbon,
        /// swallows right clicks and leaves only a fixed set of application menu entries visible.
        /// </summary>
        public void Handle(IModeEnteredMessage msg)
        {
            if(_stateMachine.IsInMode(FunctionalityModes.Login))
            {
                _ribbon.SelectedTab = null;
                _ribbon.Tabs.ForEach(x => x.Visibility = Visibility.Collapsed);
                _ribbon.ContextualTabGroups.ForEach(y => y.IsVisible = false);
                _ribbon.QuickAccessToolbar.Visibility = Visibility.Collapsed;
                _ribbon.IsMinimized = true;
                // Each Login entry attaches the handler again; it marks right-button-up as handled
                // so the ribbon's context menu does not open.
                _ribbon.MouseRightButtonUp += this.OnRibbonMouseRightButtonUp;

                var allowableMenuItems = new List<string>()
                {
                    "Open",
                    "Log Out",
                    "Exit"
                };

                foreach(ToolMenuItem toolMenuItem in _ribbon.ApplicationMenu.Items)
                {
                    // Casting to IEnumerable<object> lets Contains compare the object-typed Header
                    // against the strings with Equals, so a string header with the same text
                    // matches by value.
                    if(!((IEnumerable<object>)allowableMenuItems).Contains(toolMenuItem.Header))
                        toolMenuItem.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Marking the event handled stops further processing of the right click.
        /// </summary>
        private void OnRibbonMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        #endregion
        #region Private methods

        /// <summary>
        /// For each non-application-menu item, creates missing tabs, then missing groups, then the
        /// tools. The order matters because the group step indexes _tabs and the tool step asserts
        /// the group exists. The item is recorded last, so it is not composed again.
        /// </summary>
        private void Compose(IEnumerable<RibbonItemModel> ribbonData, object viewModel)
        {
            foreach(RibbonItemModel ribbonItemModel in ribbonData)
            {
                if(ribbonItemModel.IsInApplicationMenu)
                    continue;

                BuildTabsFromRibbonData(ribbonItemModel);
                CreateRibbonGroups(ribbonItemModel, ribbonItemModel.Tabs);
                AddRibbonToolForItem(ribbonItemModel, ribbonItemModel.Tabs);

                // Dictionary.Add throws if the same item is passed twice in one call, because the
                // check for earlier items happens in the callers.
                _addedRibbonItemModels.Add(ribbonItemModel, viewModel.GetType());
            }
        }

        /// <summary>
        /// Register new viewmodel for the given tab and add the corresponding 
        /// ribbon tabitem to the ribbon (if it was not added before) in the proper order for
        /// where it belongs.
        /// </summary>
        private void AddTabToRibbon(RibbonTabs tab, object viewModel)
        {
            // Registration happens even when the tab is already on the ribbon, so Release counts
            // every view model that asked for it.
            AddToRegisteredTabs(tab, viewModel);

            // Tag holds the enum's integer value, and both insertion sorts below compare against
            // it.
            _tabs[tab].Tag = (int)tab; // unlike group, this is just a int so boxing won't hurt too much

            if(!IsContextualTab(tab))
            {
                // Insertion sort by Tag: with tabs tagged 1 and 3 already on the ribbon, adding
                // tab 2 finds index 1 (3 > 2) and inserts there, giving 1, 2, 3. Tabs without an
                // int Tag are passed over.
                if(!_ribbon.Tabs.Contains(_tabs[tab]))
                {
                    bool wasInserted = false;
                    for(int i = 0; i < _ribbon.Tabs.Count; i++)
                    {
                        // if the current ribbontab has a lower tab enum value than the current iteration's order,
                        // insert the latest ribbontab behind it
                        if(_ribbon.Tabs[i].Tag is int && (int)_ribbon.Tabs[i].Tag > (int)tab)
                        {
                            _ribbon.Tabs.Insert(i, _tabs[tab]);
                            wasInserted = true;
                            break;
                        }
                    }

                    // if we didn't find a latest place to put the ribbontab, add it to the end
                    if(!wasInserted)
                        _ribbon.Tabs.Add(_tabs[tab]);
                }
            }
            else
            {
                // the tag up here is useful for our insertion sort right below
                var contextualGroupKey = new ContextualTabGroup(tab.ToString());
                if(!_ribbon.ContextualTabGroups.ContainsKey(contextualGroupKey.Key))
                {
                    // The tab is put in the group before SetTabVisibilities so BindTabToMode finds
                    // it inside a contextual group and binds the group's IsVisible rather than the
                    // tab's Visibility.
                    contextualGroupKey.Tabs.Add(_tabs[tab]);

                    SetTabVisibilities(_tabs[tab], tab);

                    bool wasInserted = false;
                    // Orders contextual groups by the Tag of each group's first tab, inserting
                    // before the first group whose tag is larger; otherwise the group goes at the
                    // end.
                    for(int i = 0; i < _ribbon.ContextualTabGroups.Count; i++)
                    {
                        // if the current ribbontab has a lower tab enum value than the current iteration's order,
                        // insert the latest ribbontab behind it
                        if((int)_tabs[tab].Tag < (int)_ribbon.ContextualTabGroups[i].Tabs.First().Tag)
                        {
                            _ribbon.ContextualTabGroups.Insert(i, contextualGroupKey);
                            wasInserted = true;
                            break;
                        }
                    }

                    // if we didn't find a latest place to put the ribbontab, add it to the end
                    if(!wasInserted)
                        _ribbon.ContextualTabGroups.Add(contextualGroupKey);
                }
            }
        }

        private void AddItemToApplicationMenu(RibbonItemModel item, ApplicationMenu menu)
        {
            ToolMenuItem toolMenuItem = RibbonCreationHelper.CreateToolForApplicationMenu(item);

            // Order is used as an insertion index only while it is inside the current menu; larger
            // values append. For example, Order 5 with 3 items appends at index 3.
            if(item.Order < menu.Items.Count)
                menu.Items.Insert(item.Order, toolMenuItem);
            else
                menu.Items.Add(toolMenuItem);
        }

        /// <summary>
        /// Keeps each view model at most once per tab, creating the tab's list on first use.
        /// </summary>
        private void AddToRegisteredTabs(RibbonTabs tab, object viewModel)
        {
            if(!_registeredViewModels.ContainsKey(tab))
                _registeredViewModels.Add(tab, new List<object> { viewModel });
            else
            {
                List<object> viewModels = _registeredViewModels[tab];
                if(!viewModels.Contains(viewModel))
                    viewModels.Add(viewModel);
            }
        }

        /// <summary>
        /// CreateRibbonTab already loops over all of the item's tabs, so the first missing tab
        /// creates every missing one and later checks find them present.
        /// </summary>
        private void BuildTabsFromRibbonData(RibbonItemModel item)
        {
            foreach(RibbonTabs key in item.Tabs)
            {
                if(!_tabs.ContainsKey(key))
                    CreateRibbonTab(item);
            }
        }

        private List<RibbonItemModel> GetRibbonItemsFromAttributes(object viewModel, GalleryManager galleryManager)
        {
            // Only public instance methods and properties are scanned, including inherited ones.
            // For each member that has the attribute, only the first RibbonCompositionAttribute is
            // used.
            MemberInfo[] methods = viewModel.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public);
            IEnumerable<MemberInfo> allMethods = methods.Concat(viewModel.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public));

            var ribbonItemModels = new List<RibbonItemModel>();
            foreach(MemberInfo method in allMethods)
            {
                var attributes = method.GetCustomAttributes(typeof(RibbonCompositionAttribute), true);
                if(attributes.Length > 0)
                {
                    var attribute = (RibbonCompositionAttribute)attributes[0];
                    var model = new RibbonItemModel(viewModel, method, attribute, _subItemWrapper);
                    ribbonItemModels.Add(model);

                    // For a gallery, the member is passed as a PropertyInfo; a method yields null
                    // from this cast.
                    if(model.ToolType == ToolType.Gallery)
                        galleryManager.MatchGalleryAttributesToCollections(method as PropertyInfo, viewModel);
                }
            }

            return ribbonItemModels;
        }

        private void CreateRibbonTab(RibbonItemModel item)
        {
            TelnetLog.Assert(item.Tabs.Length > 0,
                "item must belong to at least one tab");

            foreach(RibbonTabs key in item.Tabs)
            {
                if(!_tabs.ContainsKey(key))
                {
                    // The header text is the enum value's description from EnumHelpers.
                    var newRibbonTab = new RibbonTabItem { Header = EnumHelpers.GetDescription(key) };

                    SetTabVisibilities(newRibbonTab, key);

                    _tabs.Add(key, newRibbonTab);
                }
            }
        }

        /// <summary>
        /// Mode binding is applied first and the debug-preference visibility second, so for debug
        /// tabs the preference decides the Visibility set here.
        /// </summary>
        private void SetTabVisibilities(RibbonTabItem tab, RibbonTabs key)
        {
            BindTabToMode(tab, key);
            SetDebugTabVisibility(tab, key);
        }

        /// <summary>
        /// Tabs without ModeBindingTabAttribute get no mode binding and stay visible by default. A
        /// tab inside a contextual group binds the group's IsVisible with an OR over the modes; a
        /// standalone tab binds its own Visibility.
        /// </summary>
        private void BindTabToMode(RibbonTabItem tab, RibbonTabs key)
        {
            var attribute = Foundation.General.GetEnumAttribute<ModeBindingTabAttribute>(key);

            if(attribute == null)
                return;

            if(tab.IsInContextualTabGroup)
            {
                // tab group capable of being bound to different states
                _modeBindingProvider.SetBinding(tab.ContextualTabGroup, ContextualTabGroup.IsVisibleProperty, BindingType.OR,
                    attribute.Modes, false, true, false);
            }
            else
            {
                // individual tab - does not have a property but is just a UI element
                _modeBindingProvider.SetBinding(tab, UIElement.VisibilityProperty, BindingType.VISIBILITY,
                    attribute.Modes, false, true, false);
            }
        }

        /// <summary>
        /// Only tabs marked DebugVisibleTabAttribute are affected, and the preference is read once
        /// at the time of the call, not tracked afterwards.
        /// </summary>
        private void SetDebugTabVisibility(RibbonTabItem tab, RibbonTabs key)
        {
            var attribute = Foundation.General.GetEnumAttribute<DebugVisibleTabAttribute>(key);
            if(attribute != null)
            {
                tab.Visibility = _preferences.DisplayUtilitiesMenu 
                               ? Visibility.Visible 
                               : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// For each of the item's tabs, creates the (tab, group) RibbonGroup if missing and inserts
        /// it in enum order among that tab's groups.
        /// </summary>
        private void CreateRibbonGroups(RibbonItemModel item, RibbonTabs[] tabs)
        {
            RibbonGroups group = item.Group;
            foreach(RibbonTabs tab in tabs)
            {
                bool wasInserted = false;
                RibbonTabItem parentTab = _tabs[tab];
                var key = new GroupKey(tab, group);
                if(!_groups.ContainsKey(key))
                {
                    var newGroup = new RibbonGroup { Caption = EnumHelpers.GetDescription(group) };

                    // In Performance Manager mode each new group adjusts its tool panel once it
                    // has loaded.
                    if(ApplicationState.IsPerformanceManager)
                        newGroup.Loaded += this.OnGroupLoaded;

                    // Insertion sort by Tag: existing groups tagged 2 and 5, new group 4 inserts
                    // at index 1. This reads every existing group's Tag as int, which holds
                    // because every group gets its Tag below when created.
                    for(int i = 0; i < parentTab.RibbonGroups.Count; i++)
                    {
                        // if the current ribbongroup has a lower group enum value than the current iteration's order,
                        // insert the latest ribbongroup behind it
                        RibbonGroup existingGroup = parentTab.RibbonGroups[i];
                        if((int)existingGroup.Tag > (int)group)
                        {
                            parentTab.RibbonGroups.Insert(i, newGroup);
                            wasInserted = true;
                            break;
                        }
                    }

                    // if we didn't find a latest place to put the ribbongroup, add it to the end
                    if(!wasInserted)
                        parentTab.RibbonGroups.Add(newGroup);

                    _groups.Add(key, newGroup);
                    // The Tag is set after insertion, but before any later group compares against
                    // it.
                    newGroup.Tag = (int)group;
                }
            }
        }

        /// <summary>
        /// Runs once per group: the handler detaches itself, then finds the group's
        /// ToolVerticalWrapPanel in the visual tree and sets its vertical tool alignment to
        /// Default.
        /// </summary>
        private void OnGroupLoaded(object sender, RoutedEventArgs e)
        {
            var group = sender as RibbonGroup;

            if(group == null)
                return;

            group.Loaded -= this.OnGroupLoaded;

            var utility = new VisualTreeUtility(group);

            ToolVerticalWrapPanel panel;
            utility.TryFindChild(out panel);

            if(panel != null)
                panel.VerticalToolAlignment = RibbonPanelVerticalToolAlignment.Default;
        }

        /// <summary>
        /// Creates one control per tab the item belongs to, according to its ToolType. Each control
        /// is registered with the update manager, named, sized and bound to its modes and check
        /// state. Groups must already exist, which Compose ensures.
        /// </summary>
        private void AddRibbonToolForItem(RibbonItemModel item, RibbonTabs[] tabs)
        {
            foreach(RibbonTabs tabKey in tabs)
            {
                var groupKey = new GroupKey(tabKey, item.Group);
                TelnetLog.Assert(_groups.ContainsKey(groupKey));

                RibbonGroup group = _groups[groupKey];
                Control control = null;

                switch(item.ToolType)
                {
                    case ToolType.Button:
                        control = RibbonCreationHelper.CreateTool<ButtonTool>(group, item);
                        break;
                    case ToolType.PropertyButton:
                        control = RibbonCreationHelper.CreateTool<RadioButtonTool>(group, item);
                        break;
                    case ToolType.PropertyButtonReplacement:
                        control = RibbonCreationHelper.CreateTool<System.Windows.Controls.RadioButton>(group, item);
                        control.Style = CreateRadioButtonStyle();
                        break;
                    case ToolType.ToggleButton:
                        control = RibbonCreationHelper.CreateTool<ToggleButtonTool>(group, item);
                        break;
                    case ToolType.CheckBox:
                        control = RibbonCreationHelper.CreateTool<CheckBoxTool>(group, item);
                        break;
                    case ToolType.Menu:
                        control = RibbonCreationHelper.CreateToolWithItems<MenuTool>(group, item, false, true);
                        break;
                    case ToolType.OverflowMenu:
                        var overflowMenu = RibbonCreationHelper.CreateToolWithItems<MenuTool>(group, item, true, true);
                        overflowMenu.ButtonType = MenuToolButtonType.Segmented;
                        control = overflowMenu;
                        break;
                    case ToolType.ComboBox:
                        var comboboxControl = RibbonCreationHelper.CreateToolWithItems<System.Windows.Controls.ComboBox>(group, item, true, false);
                        comboboxControl.Style = CreateComboBoxStyle();
                        // Giving the combo box the item's Content as its Name is what lets
                        // FindControl find it later by that text. The first item, if any, starts
                        // selected.
                        comboboxControl.Name = item.Content; // bit of a hack because this is the only readable way of
                        // getting back to this combo box's reference at runtime with
                        // our current tab ui structure
                        if(comboboxControl.Items.Count > 0)
                            comboboxControl.SelectedItem = comboboxControl.Items[0];
                        control = comboboxControl;
                        break;
                    case ToolType.Gallery:
                        // The gallery helper returns a menu that hosts the gallery and the gallery
                        // itself; the menu is the control placed in the group, and the gallery is
                        // recorded with the manager.
                        Tuple<MenuTool, GalleryTool> gallery = _galleryManager.CreateGalleryTool(group, item);
                        control = gallery.Item1;
                        _galleryManager.PopulateGalleriesDictionary(gallery.Item2);
                        break;
                    case ToolType.TextBox:
                        TextBoxWithLabel textBoxWithLabel = RibbonCreationHelper.CreateTextBox(group, item);
                        textBoxWithLabel.Style = CreateTextBoxStyle();
                        textBoxWithLabel.Label = item.Content;
                        control = textBoxWithLabel;
                        break;
                    case ToolType.TexButtonSeparator:
                        control = RibbonCreationHelper.CreateSeparator(group, item);
                        break;
                    default:
                        TelnetLog.Fail("Tool type could not be created!");
                        break;
                }

                // Registration with the update manager happens before naming and binding.
                _updateManager.AddControl(control, item);

                // Controls that have not been named by this point take the item's Name.
                if(string.IsNullOrEmpty(control.Name))
                    control.Name = item.Name;

                if(control != null)
                {
                    // Limits how large the ribbon may size this tool, using the item's Size.
                    RibbonGroup.SetMaximumSize(control, item.Size);

                    // Mode bindings come before the IsChecked binding; both use the same control.
                    SetModeBindings(item, group, control);
                    _updateManager.SetIsCheckedBinding(item, control, item.DataContext);

                    // WPF radio buttons that share a GroupName are mutually exclusive, so
                    // replacement radio buttons are grouped by the item's Name in Performance
                    // Manager mode.
                    if(ApplicationState.IsPerformanceManager && item.ToolType == ToolType.PropertyButtonReplacement)
                    {
                        var radioButton = control as System.Windows.Controls.RadioButton;
                        if(radioButton != null)
                        {
                            radioButton.GroupName = item.Name;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each of these style helpers looks up a named style in the shared resource dictionary and
        /// returns null if it is not a Style.
        /// </summary>
        private Style CreateRadioButtonStyle()
        {
            return WpfThemesResource.Kaxaml["RibbonRadioButtonStyle"] as Style;
        }

        private Style CreateComboBoxStyle()
        {
            return WpfThemesResource.Kaxaml["RibbonComboBoxStyle"] as Style;
        }

        private Style CreateTextBoxStyle()
        {
            return WpfThemesResource.Kaxaml["RibbonTextBoxStyle"] as Style;
        }

        /// <summary>
        /// Applies up to three property and mode pairs. If none of them binds a visibility-type
        /// property, the group is removed from the visibility binder permanently.
        /// </summary>
        private void SetModeBindings(RibbonItemModel item, RibbonGroup group, Control control)
        {
            bool groupVisibilitySet = false;

            SetBindingForMode(item.PropertyToBind, item.ModesToBindTo, group, control, ref groupVisibilitySet);

            SetBindingForMode(item.SecondaryPropertyToBind, item.SecondaryModesToBindTo, group, control, ref groupVisibilitySet);

            SetBindingForMode(item.TertiaryPropertyToBind, item.TertiaryModesToBindTo, group, control, ref groupVisibilitySet);

            if(!groupVisibilitySet)
                _groupVisibilityBinder.RemoveBoundGroupForever(group);
        }

        /// <summary>
        /// A null mode list means that pair is unused. IsChecked and IsEnabled get an OR binding
        /// over the modes and leave the group alone. Any other property gets a VISIBILITY binding,
        /// and the group is bound to the same modes, which marks visibility as set.
        /// </summary>
        private void SetBindingForMode(DependencyProperty property, List<Enum> modes, RibbonGroup group, Control control, ref bool visibilitySet)
        {
            if(modes == null)
                return;

            if(property.Equals(ToggleButton.IsCheckedProperty) || property.Equals(UIElement.IsEnabledProperty))
                _modeBindingProvider.SetBinding(control, property, BindingType.OR, modes.ToArray(),
                    false, false, true);
            else
            {
                _modeBindingProvider.SetBinding(control, property, BindingType.VISIBILITY, modes.ToArray(),
                    false, false, true);

                _groupVisibilityBinder.BindGroupToModes(modes, group);
                visibilitySet = true;
            }
        }

        /// <summary>
        /// A contextual tab is one that is only shown some of the time. That is, it responds to the modes
        /// of the state machine(for example, the device mode) as opposed to just being available all
        /// the time.
        /// </summary>
        private bool IsContextualTab(RibbonTabs tab)
        {
            // The ContextualTabAttribute on the enum value is the only test.
            return General.GetEnumAttribute<ContextualTabAttribute>(tab) != null;
        }

        /// <summary>
        /// Clears the gallery manager's item list when a file clear is announced.
        /// </summary>
        public void Handle(FileClearEvent message)
        {
            if(_galleryManager != null)
                _galleryManager.ClearGalleryItemsList();
        }

        /// <summary>
        /// Unknown tabs report false. WPF's IsVisible is true only when the element is actually
        /// being rendered, so a collapsed tab or one on a minimized or hidden ribbon can report
        /// false.
        /// </summary>
        public bool IsTabVisible(RibbonTabs tab)
        {
            if (!_tabs.ContainsKey(tab))
                return false;

            return _tabs[tab].IsVisible;
        }

        #endregion

        #region Private types

        //We need a key that consists of TWO things: the tab and the group.
        //Reason being is that we want the same group to appear in multiple tabs
        //(Such as BIN in both Environment and Projects).
        private class GroupKey
        {
            /// <summary>
            /// Tab and Group feed both Equals and GetHashCode, so a key already stored in _groups
            /// must not have them changed.
            /// </summary>
            public GroupKey(RibbonTabs tab, RibbonGroups group)
            {
                Tab = tab;
                Group = group;
            }

            public RibbonTabs Tab { get; set; }

            public RibbonGroups Group { get; set; }

            /// <summary>
            /// Two keys are equal when both tab and group match. Comparing with anything that is
            /// not a GroupKey, including null, throws ArgumentException instead of returning false.
            /// </summary>
            public override bool Equals(object obj)
            {
                var key = obj as GroupKey;
                if(key == null)
                    throw new ArgumentException();

                return key.Group == Group && key.Tab == Tab;
            }

            public override int GetHashCode()
            {
                // XOR of the two enum hashes. Keys with swapped values can share a hash, and
                // Equals then tells them apart.
                return Tab.GetHashCode() ^ Group.GetHashCode();
            }
        }

        #endregion
    }
}
