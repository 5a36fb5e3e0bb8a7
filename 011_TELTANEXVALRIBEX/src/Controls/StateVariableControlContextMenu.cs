/*
 * Builds design-time menu items that offer to create controls bound to one or more state
 * variables, and creates those controls when an item is clicked. A static map from control type to
 * toolbox display names is filled once; each build step makes one item list per state variable
 * from matching "Basic" toolbox items, keeps only the items common to every list, and may append
 * one graph item from the "Advanced" toolbox. Building a menu stores the state variables and drop
 * point in instance fields, and InsertControl reads them back on click, so a menu must be built
 * before its items are clicked, and a later build replaces what earlier items will use.
 * InsertControl creates either one control for all state variables or one per state variable
 * inside a designer transaction, places them at the drop point and selects them. CacheLEDMinMax is
 * a separate value type holding a clamped and an unclamped min/max pair, each with its own cached
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TELTANEX.VALRIBEX.Controls.Interfaces;
using TELTANEX.VALRIBEX.Graphs;
using TELTANEX.VALRIBEX.Storage;

namespace TELTANEX.VALRIBEX.Controls
{
    public class StateVariableControlContextMenu
    {
        #region Fields
        /// <summary>
        /// The strip filled by CreateContextMenu; only CreateControlContextMenu sets it.
        /// </summary>
        private ContextMenuStrip _contextMenuCtrl;
        /// <summary>
        /// Designer host used for the toolbox service, component creation, the undo transaction and
        /// the selection service.
        /// </summary>
        private System.ComponentModel.Design.IDesignerHost _host;
        /// <summary>
        /// State variables captured when a menu is built; InsertControl reads this field later, at
        /// click time, not at build time.
        /// </summary>
        private List<StateVariable> _stateVariableList;

        /// <summary>
        /// Defines a mapping between a ControlType and all display names that can handle it.
        /// </summary>
        private static Dictionary<Foundation.ControlType, List<string>> _menuItemDictionary = new Dictionary<Foundation.ControlType, List<string>>();
        /// <summary>
        /// Each list backs one dictionary entry, and the dictionary holds these same instances, so
        /// a change made through MenuItemDictionary also changes these lists.
        /// </summary>
        private static List<string> _sensorItemList = new List<string>();
        private static List<string> _binaryItemList = new List<string>();
        private static List<string> _binarySensorItemList = new List<string>();
        private static List<string> _rangeItemList = new List<string>();
        private static List<string> _stringItemList = new List<string>();
        private static List<string> _functionSingleFireList = new List<string>();
        private static List<string> _functionMultiFireList = new List<string>();
        /// <summary>
        /// Holds a control only if it implements IAcceptsImportOrPaste; otherwise null, and
        /// InsertControl falls back to the host's root component.
        /// </summary>
        private Control _preferredParentControl;
        /// <summary>
        /// Screen coordinates; InsertControl converts it with PointToClient against the target
        /// container.
        /// </summary>
        private Point _dropPoint;
        #endregion

        #region Methods
        /// <summary>
        /// Runs once, before the first use of the type, so the map is filled before any instance
        /// builds a menu.
        /// </summary>
        static StateVariableControlContextMenu()
        {
            CreateMenuItemDictionary();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns the live dictionary, not a copy.
        /// </summary>
        public static Dictionary<Foundation.ControlType, List<string>> MenuItemDictionary { get { return _menuItemDictionary; } }
        #endregion

        #region Constructors

        /// <summary>
        /// The host must be usable for GetService, since every build and insert step calls it.
        /// </summary>
        public StateVariableControlContextMenu(System.ComponentModel.Design.IDesignerHost host)
        {
            _host = host;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Unwraps the SV of each item in order and defers to the list overload.
        /// </summary>
        public List<ToolStripMenuItem> CreateControlMenuItems(StateVariableItem[] stateVariableItemList, Point dropPoint)
        {
            List<StateVariable> stateVariableList = new List<StateVariable>();
            for (int index = 0; index < stateVariableItemList.Length; index++)
            {
                stateVariableList.Add(stateVariableItemList[index].SV);
            }
            return this.CreateControlMenuItems(stateVariableList, dropPoint);
        }

        /// <summary>
        /// Sets only the drop point and state variable list; the preferred parent and the strip
        /// keep whatever an earlier call left in them.
        /// </summary>
        public List<ToolStripMenuItem> CreateControlMenuItems(List<StateVariable> stateVariableList, Point dropPoint)
        {
            _dropPoint = dropPoint;
            _stateVariableList = stateVariableList;
            List<List<ToolStripMenuItem>> menuItemLists = CreateToolStripMenuItemLists(stateVariableList);
            return CreateMergedToolStripMenuItemList(menuItemLists);
        }

        /// <summary>
        /// When the preferred parent is a TeltaNexWidgetPanel, this returns before the menu is
        /// filled. The fields are already set by then, but the menu gets no items.
        /// </summary>
        public void CreateControlContextMenu(ContextMenuStrip contextMenuCtrl, List<StateVariable> stateVariableList, Point dropPoint, Control preferedParent)
        {
            _dropPoint = dropPoint;
            _contextMenuCtrl = contextMenuCtrl;
            _stateVariableList = stateVariableList;

            if (preferedParent is TeltaNexWidgetPanel)
                return;

            // The setter discards parents that do not implement IAcceptsImportOrPaste.
            this.PreferredParentControl = preferedParent;

            List<List<ToolStripMenuItem>> menuItemLists = CreateToolStripMenuItemLists(stateVariableList);

            List< ToolStripMenuItem> finalMenuItemList = CreateMergedToolStripMenuItemList(menuItemLists);

            // The count of per-variable lists, not the merged list, decides between the flat and
            // the two-submenu layout.
            CreateContextMenu(menuItemLists, finalMenuItemList);
        }

        /// <summary>
        /// Appends to the strip without clearing it. With one state variable the merged items go
        /// straight in; otherwise, including an empty list, two submenus are built from the same
        /// merged items.
        /// </summary>
        private void CreateContextMenu(List<List<ToolStripMenuItem>> menuItemLists, List<ToolStripMenuItem> finalMenuItemList)
        {
            if (menuItemLists.Count == 1)
            {
                // For a single StateVariable
                foreach (ToolStripMenuItem menuItem in finalMenuItemList)
                {
                    _contextMenuCtrl.Items.Add(menuItem);
                }
            }
            else
            {
                // Multiple Controls

                var buildereResourcePath = @"TELTANEX.VALRIBEX.Controls.Images.Controls.png";

                // No need to check for dynamic and intelligent assemblies 
                // as they are part of Control Assembly.
                var asm = Assembly.GetAssembly(typeof(TeltaNexControl));

                var childMenu = new List<ToolStripMenuItem>();
                // The loop casts each item to SVToolStripMenuItem, which holds for items from
                // CreateControlMenuItem; any other item type would throw here.
                foreach (SVToolStripMenuItem menuItem in finalMenuItemList)
                {
                    // The copy keeps the text, image and click handler but sets the multiple flag
                    // to true, so clicking it creates one control per state variable.
                    var childMenuItem = new SVToolStripMenuItem(
                        menuItem.Text,
                        menuItem.Image,
                        true,
                        InsertControl);

                    // The Tag carries the ToolboxItem that InsertControl instantiates.
                    childMenuItem.Tag = menuItem.Tag;
                    childMenu.Add(childMenuItem);
                }

                // The original merged items become the children of this submenu, so their multiple
                // flag stays false and one control is made for all variables.
                ToolStripMenuItem singleMenuItem = new ToolStripMenuItem(
                    "Create a Single Control",
                    new Bitmap(asm.GetManifestResourceStream(buildereResourcePath)),
                    finalMenuItemList.ToArray()
                    );

                _contextMenuCtrl.Items.Add(singleMenuItem);

                ToolStripMenuItem multipleMenuItem = new ToolStripMenuItem("Create Multiple Controls",
                    new Bitmap(asm.GetManifestResourceStream(buildereResourcePath)),
                    childMenu.ToArray()
                    );

                _contextMenuCtrl.Items.Add(multipleMenuItem);
            }
        }

        /// <summary>
        /// Scans the state variables for the first one with valid buddies, then returns a menu item
        /// for the first allowed "Advanced" toolbox item that fits its buddy group, or null when
        /// none fits. The only caller here passes false.
        /// </summary>
        private ToolStripMenuItem CreateComplexControlMenuItems(bool isMultiple)
        {
            System.Drawing.Design.IToolboxService toolbox = _host.GetService(typeof(System.Drawing.Design.IToolboxService)) as System.Drawing.Design.IToolboxService;

            foreach (var sv in _stateVariableList)
            {
                if (sv.HasValidBuddies())
                {
                    // Reached for at most one state variable, because of the break below.
                    var toolboxItems = toolbox.GetToolboxItems("Advanced");
                    foreach (System.Drawing.Design.ToolboxItem item in toolboxItems)
                    {
                        if (ControlFilteringHelper.IsControlAllowedInThisContext(item.TypeName, _host).Success)
                        {
                            ToolStripMenuItem menuItem = null;

                            // The EQ groups are checked first; a variable in an EQ group never
                            // gets the dynamics graph.
                            if (IsValidEQBuddy(sv))
                            {
                                if (item.DisplayName == "Graph - Freq/Gain")
                                {
                                    menuItem = CreateControlMenuItem(item, isMultiple);
                                }
                            }
                            else if (IsValidDynamicBuddy(sv) && item.DisplayName == "Graph - Dynamic Processor")
                            {

                                    menuItem = CreateControlMenuItem(item, isMultiple);
                            }

                            // Returns at the first match, so later toolbox items are not
                            // considered.
                            if (menuItem != null)
                                return menuItem;
                        }
                    }
                    // Stops after the first buddied variable even when no graph item matched, so
                    // later variables are never tried.
                    break;
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps the items of the first list whose text appears in every other list. Example with
        /// Range, Range and Numeric variables: "Text Box" matches once in list 2 and once in list
        /// 3, so the count is 2, equal to 3 - 1, and it is kept; "Fader - Horizontal" counts 1 and
        /// is dropped. Kept items are instances from the first list, in its order. The optional
        /// graph item is then appended, in the single case too.
        /// </summary>
        private List<ToolStripMenuItem> CreateMergedToolStripMenuItemList(List<List<ToolStripMenuItem>> menuItemLists)
        {
            List<ToolStripMenuItem> finalMenuItemList = new List<ToolStripMenuItem>();

            if (menuItemLists.Count == 1)
            {
                // Single
                finalMenuItemList.AddRange(menuItemLists[0]);
            }
            else if (menuItemLists.Count > 1)
            {
                // Multiple
                List<ToolStripMenuItem> firstList = menuItemLists[0];
                // Counts every text match across all other lists; it is reset after each
                // candidate.
                int commonItemCount = 0;
                finalMenuItemList.Clear();

                foreach (ToolStripMenuItem menuItem in firstList)
                {
                    for (int listIndex = 1; listIndex < menuItemLists.Count; listIndex++)
                    {
                        for (int menuItemIndex = 0; menuItemIndex < menuItemLists[listIndex].Count; menuItemIndex++)
                        {
                            if (menuItem.Text == menuItemLists[listIndex][menuItemIndex].Text)
                            {
                                commonItemCount++;
                            }
                        }
                    }
                    // The Contains check stops the same instance from being added twice.
                    if (commonItemCount == menuItemLists.Count - 1 && !finalMenuItemList.Contains(menuItem))
                    {
                        finalMenuItemList.Add(menuItem);
                    }
                    commonItemCount = 0;
                }
            }

            var specialGraphMenu = CreateComplexControlMenuItems(false);
            if (specialGraphMenu != null)
                finalMenuItemList.Add(specialGraphMenu);

            return finalMenuItemList;
        }

        /// <summary>
        /// Produces exactly one list per state variable, in input order; list 0 drives the merge.
        /// </summary>
        private List<List<ToolStripMenuItem>> CreateToolStripMenuItemLists(List<StateVariable> stateVariableList)
        {
            // Create the menu item lists.
            // Single State Variable will have one list
            // Multiple State Variables will have multiple lists
            List<List<ToolStripMenuItem>> menuItemLists = new List<List<ToolStripMenuItem>>();

            foreach (StateVariable sv in stateVariableList)
            {
                Foundation.ControlType controlType = Foundation.StateVariableHelpers.GetControlType(sv);
                menuItemLists.Add(BuildMenuItems(controlType));
            }

            return menuItemLists;
        }

        /// <summary>
        /// Lists the "Basic" toolbox items whose display name is in the static map for this control
        /// type. Each one must also derive from TeltaNexSVControl and be allowed in the current
        /// context. A type with no map entry gives an empty list. In a multi-parameter merge, an
        /// empty list then removes every common item.
        /// </summary>
        private List<ToolStripMenuItem> BuildMenuItems(Foundation.ControlType controlType)
        {
            List<ToolStripMenuItem> menuItemList = new List<ToolStripMenuItem>();

            System.Drawing.Design.IToolboxService toolbox = _host.GetService(typeof(System.Drawing.Design.IToolboxService)) as System.Drawing.Design.IToolboxService;

            var toolboxItems = toolbox.GetToolboxItems("Basic");
            foreach (System.Drawing.Design.ToolboxItem item in toolboxItems)
            {
                List<string> menuItemsForType = new List<string>();
                // TryGetValue sets the out value to null when the key is missing, which is why the
                // null check follows; the list created above is discarded.
                _menuItemDictionary.TryGetValue(controlType, out menuItemsForType);
                if (menuItemsForType == null)
                    continue;
                // The outer loop runs over toolbox items, so the resulting order follows the
                // toolbox, not the map.
                foreach (string compareString in menuItemsForType)
                {
                    if (compareString == item.DisplayName)
                    {
                        // The resolved type, not the display name, decides whether the item can
                        // become a state-variable control.
                        Type t = item.GetType(_host);
                        if (typeof(TeltaNexSVControl).IsAssignableFrom(t)
                            && ControlFilteringHelper.IsControlAllowedInThisContext(t.FullName, _host).Success)
                        {

                            ToolStripMenuItem menuItem = CreateControlMenuItem(item, false);
                            menuItemList.Add(menuItem);
                        }
                    }
                }
            }
            return menuItemList;
        }

        /// <summary>
        /// Every generated item has InsertControl as its click handler and the ToolboxItem as its
        /// Tag; the flag is read back as IsMultipleControl.
        /// </summary>
        private ToolStripMenuItem CreateControlMenuItem(System.Drawing.Design.ToolboxItem item, bool multipleControl)
        {
            ToolStripMenuItem menuItem = new SVToolStripMenuItem(
                item.DisplayName,
                item.Bitmap,
                multipleControl,
                InsertControl)
            { Tag = item };

            return menuItem;
        }



        /// <summary>
        /// True only for a variable with valid buddies whose buddy group, read through
        /// ISVBuddiesBase, is one of the six EQ groups.
        /// </summary>
        private bool IsValidEQBuddy(StateVariable sv)
        {
            if (sv.HasValidBuddies())
            {
                var buddyContext = sv as ISVBuddiesBase;
                if (buddyContext.MyBuddyGroup == BuddyProcessingGroups.EQBandEQs || buddyContext.MyBuddyGroup == BuddyProcessingGroups.EQBands
                || buddyContext.MyBuddyGroup == BuddyProcessingGroups.EQTopoBands || buddyContext.MyBuddyGroup == BuddyProcessingGroups.TopoEQBands ||
                    buddyContext.MyBuddyGroup == BuddyProcessingGroups.TopoStackEQ || buddyContext.MyBuddyGroup == BuddyProcessingGroups.TopoStackEQBands)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True only for a variable with valid buddies in one of the three dynamic EQ groups or
        /// DSPBlade.
        /// </summary>
        private bool IsValidDynamicBuddy(StateVariable sv)
        {
            if (sv.HasValidBuddies())
            {
                var buddyContext = (sv as ISVBuddiesBase);
                if (buddyContext.MyBuddyGroup == BuddyProcessingGroups.DynamicEQBandEQs || buddyContext.MyBuddyGroup == BuddyProcessingGroups.DynamicEQBands ||
                    buddyContext.MyBuddyGroup == BuddyProcessingGroups.TopoDynamicEQBands ||  buddyContext.MyBuddyGroup == BuddyProcessingGroups.DSPBlade)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// The getter is private, so only this class reads the filtered value.
        /// </summary>
        public Control PreferredParentControl
        {
            private get { return _preferredParentControl; }
            set
            {
                if (value is IAcceptsImportOrPaste)
                {
                    _preferredParentControl = value;
                }
                else
                {
                    _preferredParentControl = null;
                }
            }
        }

        /// <summary>
        /// Click handler for generated items. It does nothing unless the sender is an
        /// SVToolStripMenuItem whose Tag is a ToolboxItem.
        /// </summary>
        private void InsertControl(object sender, EventArgs args)
        {
            System.Drawing.Design.ToolboxItem item = null;

            var senderMenuItem = sender as SVToolStripMenuItem;

            if (senderMenuItem != null)
            {
                item = senderMenuItem.Tag as System.Drawing.Design.ToolboxItem;
                if (item != null)
                {
                    // An accepted preferred parent wins; otherwise the host's root component is
                    // used if it is a CustomControlPanel.
                    var preferredParent = PreferredParentControl ?? (_host.RootComponent as CustomControlPanel);

                    List<Control> controlList = new List<Control>();
                    // Groups all created controls into one "Insert Control" designer transaction,
                    // committed after every control is placed.
                    System.ComponentModel.Design.DesignerTransaction transaction = _host.CreateTransaction("Insert Control");

                    // One control per state variable, each attached only to its own variable and
                    // laid out left to right.
                    if (senderMenuItem.IsMultipleControl)
                    {
                        // Multiple Controls
                        for (int i = 0; i < _stateVariableList.Count; i++)
                        {
                            TeltaNexSVControl svControl;
                            try
                            {
                                // The static flag is true only while CreateComponent runs; finally
                                // resets it even when creation throws, and the catch rethrows
                                // unchanged.
                                TeltaNexControl.CreatingControlOnCCPanel = (true);

                                svControl = _host.CreateComponent(item.GetType(_host)) as TeltaNexSVControl;
                            }
                            catch
                            {
                                throw;
                            }
                            finally
                            {
                                TeltaNexControl.CreatingControlOnCCPanel = (false);
                            }

                                // If the created component is not a TeltaNexSVControl, the cast
                                // gives null and this variable gets no control.
                                if (svControl != null)
                            {
                                AttachNewControl(svControl, _stateVariableList[i]);

                                var ihpCon = preferredParent as IHProContainer;
                                if (ihpCon != null)
                                {
                                    var dropLocClient = (ihpCon as Control).PointToClient(new Point(_dropPoint.X, _dropPoint.Y));
                                    // Worked example: drop client point (100, 40) and width 80
                                    // give x = 100 for i = 0, 190 for i = 1 and 280 for i = 2, all
                                    // at y = 40.
                                    int newlocationX = dropLocClient.X + (i * (svControl.Size.Width + 10));
                                    svControl.Location = new Point(newlocationX, dropLocClient.Y);
                                    AddControlToPanel(controlList, svControl, ihpCon);
                                }
                                else
                                {
                                    var dropLocClient = preferredParent.PointToClient(new Point(_dropPoint.X, _dropPoint.Y));
                                    int newlocationX = dropLocClient.X + (i * (svControl.Size.Width + 10));
                                    svControl.Location = new Point(newlocationX, dropLocClient.Y);
                                    newlocationX = newlocationX + svControl.Size.Width + 10;
                                    preferredParent.Controls.Add(svControl);
                                    svControl.Show();
                                    controlList.Add(svControl);
                                }
                            }
                        }
                    }
                    else
                    {
                        // One control for the whole selection, attached to every state variable
                        // and labelled from them.
                        TeltaNexSVControl svControl;
                        try
                        {
                            TeltaNexControl.CreatingControlOnCCPanel = (true);

                            svControl = _host.CreateComponent(item.GetType(_host)) as TeltaNexSVControl;
                        }
                        catch
                        {
                            throw;
                        }
                        finally
                        {
                            TeltaNexControl.CreatingControlOnCCPanel = (false);
                        }
                        if (svControl != null)
                        {
                            AttachNewControl(svControl, _stateVariableList);
                            // Text is set after attaching, so the control already knows its
                            // variables.
                            svControl.SetControlTextIfPossible(_stateVariableList);

                            var ihpCon = preferredParent as IHProContainer;
                            if (ihpCon != null)
                            {
                                svControl.Location = (ihpCon as Control).PointToClient(new Point(_dropPoint.X, _dropPoint.Y));
                                AddControlToPanel(controlList, svControl, ihpCon);
                            }
                            else
                            {
                                svControl.Location = preferredParent.PointToClient(new Point(_dropPoint.X, _dropPoint.Y));
                                preferredParent.Controls.Add(svControl);
                                svControl.Show();
                                controlList.Add(svControl);
                            }
                        }
                    }
                    // Commits after all controls are added.
                    transaction.Commit();

                    // Change Selection - this eventually gave the controls their seletion handles/selector/resize
                    System.ComponentModel.Design.ISelectionService selectionSvc = _host.GetService(typeof(System.ComponentModel.Design.ISelectionService)) as System.ComponentModel.Design.ISelectionService;

                    // The middle call clears the selection, so the last call selects the new
                    // controls from an empty selection rather than repeating an identical one.
                    selectionSvc.SetSelectedComponents(controlList);
                    selectionSvc.SetSelectedComponents(null);
                    selectionSvc.SetSelectedComponents(controlList);
                }
            }
        }

        /// <summary>
        /// TeltaNexPanel and TeltaNexTabPage2 take the control directly. Any other container passes
        /// it to its first child that is an IHProContainer. If no such child exists, the container
        /// takes the control directly. In every case the control is shown and selected.
        /// </summary>
        private void AddControlToPanel(List<Control> controlList, TeltaNexSVControl svControl, IHProContainer container)
        {
            if (container is TeltaNexPanel || container is TELTANEX.VALRIBEX.Controls.TeltaNexTabPage2)
            {
                container.Controls.Add(svControl);
                controlList.Add(svControl);
                svControl.Show();
            }
            else
            {
                bool added = false;
                // Only direct children are searched, and the first IHProContainer child receives
                // the control.
                foreach (object child in container.Controls)
                {
                    var childContainer = child as IHProContainer;
                    if (childContainer != null)
                    {
                        childContainer.Controls.Add(svControl);
                        added = true;
                        break;
                    }
                }
                if (!added)
                    container.Controls.Add(svControl);
                controlList.Add(svControl);
                svControl.Show();
            }
        }

        private void AttachNewControl(TeltaNexSVControl svControl, StateVariable stateVariable)
        {
            // Wraps the single variable so both overloads share one attach path.
            List<StateVariable> stateVariableList = new List<StateVariable>();
            stateVariableList.Add(stateVariable);
            AttachNewControl(svControl, stateVariableList);
        }

        private void AttachNewControl(TeltaNexSVControl svControl, List<StateVariable> stateVariableList)
        {
            // The control is attached hidden and not live; the panel insertion code shows it
            // afterwards.
            svControl.LiveControl = (false);
            svControl.Visible = (false);

            List<StateVariableItem> itemList = new List<StateVariableItem>();
            foreach (StateVariable sv in stateVariableList)
            {
                // Inserting at index 0 reverses the order: variables [A, B, C] become items [C, B,
                // A].
                itemList.Insert(0, new StateVariableItem(sv));
            }

            var testForComplexControl = svControl as TeltaNexComplexSVControl;
            // Only the first variable's buddies decide between buddy attachment and plain
            // attachment; the short-circuit reads that variable only for complex controls.
            if(testForComplexControl != null && stateVariableList[0].HasValidBuddies())
                testForComplexControl.AttachSVBuddies(itemList);
            else
                svControl.Attach(itemList);
        }

        #endregion






        #region Private Methods
        /// <summary>
        /// Each helper registers a distinct key and skips it if present, so the order of calls does
        /// not matter. Shared names such as "Text Box" and "Preset Trigger" let the merge find
        /// common items across different control types.
        /// </summary>
        private static void CreateMenuItemDictionary()
        {
            CreateBinaryMenuDictionary();
            CreateSensorMenuDictionary();
            CreateBinarySensorMenuDictionary();
            CreateRangeMenuDictionary();
            CreateStringMenuDictionary();
            CreateFunctionSingleFireMenuDictionary();
            CreateFunctionMultiFireMenuDictionary();
        }

        /// <summary>
        /// This list is registered under ControlType.Numeric.
        /// </summary>
        private static void CreateBinaryMenuDictionary()
        {
            if (!_menuItemDictionary.ContainsKey(Foundation.ControlType.Numeric))
            {
                _binaryItemList.Add("Button");
                _binaryItemList.Add("Button - On/Off");
                _binaryItemList.Add("Button - Momentary");
                _binaryItemList.Add("Button - Multiline Momentary");
                _binaryItemList.Add("Button - Latching");
                _binaryItemList.Add("Button - MultiState");
                _binaryItemList.Add("Button - Radio");
                _binaryItemList.Add("Check Box");
                _binaryItemList.Add("Preset Trigger");
                _binaryItemList.Add("Text Box");
                _menuItemDictionary.Add(Foundation.ControlType.Numeric, _binaryItemList);
            }
        }

        private static void CreateSensorMenuDictionary()
        {
            if (!_menuItemDictionary.ContainsKey(Foundation.ControlType.Sensor))
            {
                _sensorItemList.Add("Meter - Segmented");
                _sensorItemList.Add("Meter - Segmented Advanced");
                _sensorItemList.Add("Meter - Segmented Dial");
                _sensorItemList.Add("Meter - Gradient");
                _sensorItemList.Add("Meter - Fast");
                _sensorItemList.Add("Preset Trigger");
                _sensorItemList.Add("Text Box");
                _menuItemDictionary.Add(Foundation.ControlType.Sensor, _sensorItemList);
            }
        }

        private static void CreateBinarySensorMenuDictionary()
        {
            if (!_menuItemDictionary.ContainsKey(Foundation.ControlType.BinarySensor))
            {
                _binarySensorItemList.Add("Preset Trigger");
                _binarySensorItemList.Add("Text Box");
                _binarySensorItemList.Add("LED - Image");
                _binarySensorItemList.Add("LED - Color");
                _binarySensorItemList.Add("LED - Region");
                _menuItemDictionary.Add(Foundation.ControlType.BinarySensor, _binarySensorItemList);
            }
        }

        private static void CreateRangeMenuDictionary()
        {
            if (!_menuItemDictionary.ContainsKey(Foundation.ControlType.Range))
            {
                _rangeItemList.Add("Fader - Horizontal");
                _rangeItemList.Add("Fader - Vertical");
                _rangeItemList.Add("Fader - MultiParameter");
                _rangeItemList.Add("Rotary");
                _rangeItemList.Add("Rotary Encoder");
                _rangeItemList.Add("Spinner");
                _rangeItemList.Add("Text Box");
                _rangeItemList.Add("List Box");
                _rangeItemList.Add("Combo Box");
                _rangeItemList.Add("Preset Trigger");
                _menuItemDictionary.Add(Foundation.ControlType.Range, _rangeItemList);
            }
        }

        private static void CreateStringMenuDictionary()
        {
            if (!_menuItemDictionary.ContainsKey(Foundation.ControlType.String))
            {
                _stringItemList.Add("Text Box");
                _stringItemList.Add("Text Label");
                _stringItemList.Add("Text Display");
                _menuItemDictionary.Add(Foundation.ControlType.String, _stringItemList);
            }
        }

        private static void CreateFunctionSingleFireMenuDictionary()
        {
            // Offers choice-style controls only: radio buttons, list box and combo box.
            if (!_menuItemDictionary.ContainsKey(Foundation.ControlType.FunctionSingleFire))
            {
                _functionSingleFireList.Add("Button - Radio");
                _functionSingleFireList.Add("List Box");
                _functionSingleFireList.Add("Combo Box");
                _menuItemDictionary.Add(Foundation.ControlType.FunctionSingleFire, _functionSingleFireList);
            }
        }

        private static void CreateFunctionMultiFireMenuDictionary()
        {
            // The only entry for this type is "Button".
            if (!_menuItemDictionary.ContainsKey(Foundation.ControlType.FunctionMultipleFire))
            {
                _functionMultiFireList.Add("Button");
                _menuItemDictionary.Add(Foundation.ControlType.FunctionMultipleFire, _functionMultiFireList);
            }
        }
        #endregion

    }

    /// <summary>
    /// Caches two independent min/max pairs, each with its own flag. A default value has both flags
    /// false and all bounds zero. Being a struct, calling a setter on a copy, for example one
    /// returned by a property, leaves the original unchanged.
    /// </summary>
    public struct CacheLEDMinMax
    {
        bool _isLEDClampedMinMaxCached;
        bool _isLEDUnclampedMinMaxCached;
        double _clampedMin;
        double _clampedMax;
        double _unclampedMin;
        double _unclampedMax;
        
        
        public bool IsLEDUnclampedMinMaxCached{
            get { return _isLEDUnclampedMinMaxCached; }
        }
        public bool IsLEDClampedMinMaxCached { 
            get {   return _isLEDClampedMinMaxCached;} 
        }
        public double ClampedMin { 
            get {   return _clampedMin ;} 
        }
        public double ClampedMax { 
            get {   return _clampedMax;} 
        }
        public double UnclampedMin { 
            get {   return _unclampedMin; } 
        }
        public double UnclampedMax  {
            get {   return _unclampedMax; } 
        }


        /// <summary>
        /// Stores the pair as given, with no check that min is not above max, then marks it cached.
        /// </summary>
        public void SetClampedMinMax(double min, double max)
        {
            _clampedMin = min;
            _clampedMax = max;
            _isLEDClampedMinMaxCached = true;
        }
        /// <summary>
        /// Works like SetClampedMinMax but for the unclamped pair and its separate flag.
        /// </summary>
        public void SetUnclampedMinMax(double min, double max)
        {
            _unclampedMin = min;
            _unclampedMax = max;
            _isLEDUnclampedMinMaxCached = true;
        }
    }
}
