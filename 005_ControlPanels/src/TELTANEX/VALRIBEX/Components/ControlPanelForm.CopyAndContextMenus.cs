/*
 * Clones a designed control panel into a new CustomControlPanel and provides the designer-side
 * plumbing around that panel: service lookup, control search, z-order undo bookkeeping, arrow-key
 * nudging and the right-click context menus. CopyForm copies the source panel's own properties,
 * recreates each top-level control from its runtime type, copies its state, adds all copies in one
 * batch and then rebuilds the group structure it captured before copying began. The menu path
 * starts in ShowMenu, which converts the click point and opens either the controls menu or the
 * panel menu; each of these recomputes enabled states, submenus and designer verbs from the
 * current selection and clipboard every time it opens. PreUndoProcessing and PostUndoProcessing
 * bracket an undo by setting and clearing bProcessingUndo, and SetupZOrderUndo checks that flag so
 * that replaying an undo does not record a new one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;

using AccessControl;
using Caliburn.Micro;
using ControlPanels;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Utilities;
using EventLog;

namespace TELTANEX.VALRIBEX.Components
{
    public partial class ControlPanelForm : LegacyScreen,
        IDesignerPanel,
        IKeepRibbonLogicElsewhere,
        IClipboardCommands,
        IGroup,
        IEdit,
        IDelete,
        IDuplicate,
        IClipboardVisual,
        IOrder,
        IEditParameters,
        IAlign,
        ISize,
        ISpace,
        IReaddress,
        IThinkICan,
        IImportFromClipboard,
        ILaunch,
        IHaveSelectedItems,
        IInsertControls,
        IGuardClipboardCommands,
        IDontKnowMyRemote,
        IWindowViewModel,
        IHaveDockingPrecedence,
        IHaveCCPDesignerVisibilityInfo,
        TELTANEX.VALRIBEX.Components.Interfaces.ISupportMenu,
        IServiceContainer  ,
        IUndoControl,
        ISupportLayout<Point>,
        IHandle<SelectionEvent>,
        IHavePanelPresets
    {
        /// <summary>
        /// This function will take an existing ControlPanelForm and create an exact
        /// copy of it and all of its child controls. This needs to be checked in case
        /// new properties are added later that need copying
        /// </summary>
        /// <param name="newForm"></param>
        /// <returns></returns>
        public CustomControlPanel CopyForm(CustomControlPanel newForm, bool show)
        {
            if (form != null)
            {
                // The group hierarchy is read from the source controls before any copies exist, so
                // it can be applied to the copies once they have been added to the new panel.
                IEnumerable<IGroupable> topLevelControlGroups = DuplicateGroupStructureForControls(form.Controls);
                // Scrolling the source back to the origin keeps the Location values read from its
                // child controls free of any current scroll offset, so the copies land at their
                // unscrolled positions.
                form.AutoScrollPosition = new Point(0, 0);
                // Layout on the new panel stays suspended until near the end of the method, after
                // the controls, presets and flags have been set, so each assignment does not start
                // its own layout pass.
                newForm.SuspendLayout();
                newForm.BackColor = form.BackColor;
                newForm.BackgroundImage = form.BackgroundImage;
                newForm.BackgroundImageLayout = form.BackgroundImageLayout;
                newForm.FormBorderStyle = form.FormBorderStyle;
                newForm.Font = form.Font;
                newForm.ForeColor = form.ForeColor;
                newForm.Text = form.Text;
                newForm.DrawRecycleButton = form.DrawRecycleButton;
                newForm.IsRecyclePoint = form.IsRecyclePoint;
                newForm.ControlBox = form.ControlBox;
                newForm.MaximizeBox = form.MaximizeBox;
                newForm.MinimizeBox = form.MinimizeBox;
                newForm.ShowInTaskbar = form.ShowInTaskbar;
                newForm.SizeGripStyle = form.SizeGripStyle;
                newForm.StartPosition = form.StartPosition;
                newForm.StartBehavior = form.StartBehavior;
                newForm.StartLocation = form.StartLocation;
                newForm.HideCursor = form.HideCursor;
                newForm.ShowIcon = form.ShowIcon;
                newForm.TopMost = form.TopMost;
                newForm.GroupingWizardGenerated = form.GroupingWizardGenerated;

                // Since the Name is disabled in the Designer only, the name in the propertyGrid is not emitted.
                // We want to use this name instead of the auto-generated ccpXXXX name that we are given when we create a new panel.
                // We don't want to use this name when we run the designer control, as that implies multiple panels will have
                // the same name!
                if (form.Site != null)
                {
                    newForm.Name = form.Site.Name;
                }
                else
                {
                    // Outside a designer the panel has no Site, so the control's own Name is used
                    // instead.
                    newForm.Name = form.Name;
                }
                newForm.PanelName = form.PanelName;
                newForm.Icon = form.Icon;
                // We name the size of the window "loadsize".  On ccpUnload, the LoadSize
                // maintains the Size from Design Time and allows "reset" to work properly
                newForm.Size = form.Size;
                newForm.loadSize = form.Size;
                // The new panel's id is parsed from the string form of the source id, so it has
                // the same value as the source id.
                newForm.FormId = FormId.FromString(form.FormId.ToString());
                newForm.SetHelp(form);

                // AutoScroll is off while the copies are added and is set back to true at the end,
                // whatever the source panel's setting is.
                newForm.AutoScroll = false;

                // Copies are collected here first and added together later, and the same list is
                // what the failure handler disposes.
                List<Control> ctrlList = new List<Control>();
                // The declared context stays open for the whole using block, covering creation and
                // copying of every child control; when the tracker service is not registered the
                // null-conditional yields null and no context is declared, which a using statement
                // accepts.
                using (var context = ServiceLocator.Instance.GetService<IGlobalContextTracker>()?.DeclareContext<ICustomPanelBeingCreatedContext>(new CustomPanelBeingCreatedContext()))
                {
                    try
                    {
                        foreach (Control ctrl in form.Controls)
                        {
                            Type ctrlType = ctrl.GetType();
                            // Each copy is built from the exact runtime type of the source
                            // control, so every control type placed on a panel needs a public
                            // parameterless constructor for copying to work.
                            Control newCtrl = (Control)Activator.CreateInstance(ctrlType);
                            Type newCtrlType = newCtrl.GetType();


                            // With show set, the window handle is created now so that inner
                            // designer parts can be reached; otherwise handles are not forced, and
                            // controls of the two live-capable kinds are marked not live so they
                            // do not start change handling while the panel launches.
                            if (show)
                            {
                                // Need to do this so that we can access the
                                // internal designer controls (i.e. ListPanelScroller)
                                newCtrl.CreateControl();
                            }
                            else
                            {
                                // CreateControl() Causes releasing of window handle when the resolution is too low
                                if (typeof(IHProSVControl).IsAssignableFrom(newCtrlType))
                                {
                                    // This is so we don't start the
                                    // component change handlers for all the
                                    // control on launch.
                                    ((IHProSVControl)newCtrl).LiveControl = false;
                                }
                                else if (typeof(IHProContainer).IsAssignableFrom(newCtrlType))
                                {
                                    // This is so we don't start the component
                                    // change handlers for all the controls on
                                    // launch.
                                    ((IHProContainer)newCtrl).LiveControl = false;
                                }
                            }

                            // A failure while copying one control is logged and swallowed, so that
                            // control is still added to the new panel, possibly with only part of
                            // its state copied.
                            try
                            {
                                // Controls that implement IXMLSerializableControl are copied
                                // through the serializable path; every other control goes through
                                // the general CopyControl helper.
                                if (ctrl is IXMLSerializableControl)
                                {
                                    TeltaNexControlHelper.CopySerializableControl(newCtrl, (IXMLSerializableControl)ctrl);
                                }
                                else
                                {
                                    TeltaNexControlHelper.CopyControl(newCtrl, ctrl, true, null);
                                }
                            }
                            catch (Exception ex)
                            {
                                TeltaNexLog.Log(ex);
                            }

                            // The copy has the same runtime type as the source, so when the copy
                            // is IDiscreetGroupable the source is as well; carrying ParentGuid
                            // over lets the group rebuild place each copy under the right group.
                            if (newCtrl is IDiscreetGroupable groupable)
                            {
                                groupable.ParentGuid = (ctrl as IDiscreetGroupable).ParentGuid;
                            }
                            ctrlList.Add(newCtrl);
                        }
                        SuspendLayout();
                        // AddRange adds the copies in list order, which is the source's Controls
                        // order, so the stacking order of the copies follows the source panel.
                        newForm.Controls.AddRange(ctrlList.ToArray());
                        ResumeLayout(false);

                        // Groups can only be rebuilt once the copies belong to newForm.Controls,
                        // which is why this step comes after AddRange.
                        InsertCopiedControlsIntoCopiedGroupStructure(newForm.Controls, topLevelControlGroups);

                        // Once all copies exist, the process's user object count is compared with
                        // the configured limit, and going over it is raised as a Win32Exception so
                        // it takes the same cleanup path as a handle failure raised during
                        // creation.
                        if (UserObjectInterop.GetUserObjectCount() > UserObjectInterop.SafeWindowsUserObjectLimit)
                        {
                            throw new Win32Exception("Windows Handle count exceeded");
                        }
                    }
                    catch (Win32Exception ex2)
                    {
                        // On a Win32Exception every copy built so far is disposed, then the new
                        // panel is closed and disposed before the error is logged, so no part of
                        // the partial copy stays alive.
                        if (ctrlList != null && ctrlList.Count > 0)
                        {
                            ctrlList.Apply(ctrl => ctrl.Dispose());
                        }
                        newForm.Close();
                        newForm.Dispose();
                        TeltaNexLog.Log(ex2);

                        // The warning dialog is not shown while this form is closing; the
                        // exception is rethrown either way.
                        if (!_isFormClosing)
                        {
                            UserObjectInterop.ShowWarningDialog();
                        }
                        // Rethrow the exception so the ControlPanelLaunch can act on it
                        throw ex2;
                    }
                }

            }
            // copy the Panel Presets
            newForm.PanelPresets = form.PanelPresets;
            // These panel-level flags are copied after the control loop, outside the block that
            // depends on the source panel.
            newForm.PanelType = form.PanelType;
            newForm.IsUneditablePanel = form.IsUneditablePanel;
            newForm.IsSoundwebPanel = form.IsSoundwebPanel;
            // Don't mark this panel (our temporary clone of this panel) as dirty when it's actually not!
            newForm.ResumeLayout();
            // PanelChanged is cleared last, after all copying and the layout resume, so any change
            // flag set along the way does not survive on the new panel.
            newForm.PanelChanged = false;
            newForm.AutoScroll = true ;
            return newForm;
        }

        #region  IServiceContainer Members

        /// <summary>
        /// Lookup order is the panel's own service container first, then the designer host; when
        /// neither has the service the result is null.
        /// </summary>
        public object GetService(Type serviceType)
        {
            object theService = null;
            if (serviceContainer != null)
            {
                theService = serviceContainer.GetService(serviceType);
                // If our container couldn't find the service, then we'll try the
                // designer host (rootDesigner)
                if (theService == null)
                {
                    theService = host.GetService(serviceType);
                }
            }
            else
            {
                // container should always exist... but just in case it is 
                // null, we'll ask the designerHost for the service as well
                theService = host.GetService(serviceType);
            }
            return theService;
        }

        public void AddService(Type serviceType, ServiceCreatorCallback callback, bool promote)
        {
            // The AddService and RemoveService overloads all forward to the panel's own service
            // container, not to the designer host that GetService also consults.
            serviceContainer.AddService(serviceType, callback, promote);
        }

        public void AddService(Type serviceType, ServiceCreatorCallback callback)
        {
            // Overloads without a promote argument always pass true, so the service is handed on
            // to a parent container when one exists, as ServiceContainer does with promote set.
            serviceContainer.AddService(serviceType, callback, true);
        }

        public void AddService(Type serviceType, object serviceInstance, bool promote)
        {
            serviceContainer.AddService(serviceType, serviceInstance, promote);
        }

        public void AddService(Type serviceType, object serviceInstance)
        {
            serviceContainer.AddService(serviceType, serviceInstance, true);
        }

        public void RemoveService(Type serviceType, bool promote)
        {
            serviceContainer.RemoveService(serviceType, promote);
        }

        public void RemoveService(Type serviceType)
        {
            // Like the AddService overloads without promote, this one removes with promote set to
            // true.
            serviceContainer.RemoveService(serviceType, true);
        }
        #endregion

        //Quick little helper method to search the children of this form
        //return the control whose .Name is that of the target specified
        public static Control FindControl(Control parent, String name)
        {
            // Search is depth-first: the control itself is checked first, then each child subtree
            // in Controls order, and the first match wins. In a designer the Site name is compared
            // because it is the name the designer shows; otherwise Name is used. Example: for a
            // panel holding group G that holds button "b1", the panel, then G, then b1 are
            // checked.
            String s;
            if (parent.Site != null)
                s = parent.Site.Name;
            else
                s = parent.Name;
            if (s == name)
                return parent;
            foreach (Control child in parent.Controls)
            {
                Control subCtrl = FindControl(child, name);
                if (subCtrl != null)
                    return subCtrl;
            }
            return null;
        }

        public static IComponentChangeService GetComponentChangeService(Control ctrl)
        {
            // Requires a sited control whose site container is an IDesignerHost: without a Site
            // the access throws NullReferenceException, and any other container type makes the
            // cast throw InvalidCastException.
            IDesignerHost designerHost = (IDesignerHost)ctrl.Site.Container;
            IComponentChangeService componentChangeSvc = (IComponentChangeService)designerHost.GetService(typeof(IComponentChangeService));
            return componentChangeSvc;
        }

        public IComponentChangeService ComponentChangeService
        {
            get
            {
                // The service is looked up through Host on every read; nothing is cached here.
                return (IComponentChangeService)Host.GetService(typeof(IComponentChangeService));
            }
        }

        public static ControlPanelForm LookupControlPanelForm(FormId formId)
        {
            // Starts at the custom panel registered for the id and walks up the Parent chain,
            // returning the first ControlPanelForm found, or null when the id has no panel or no
            // ancestor is a ControlPanelForm.
            for (Control ctrl = CustomPanelModel.Instance.GetCustomPanel(formId); ctrl != null; ctrl = ctrl.Parent)
            {
                if (ctrl is ControlPanelForm)
                    return (ControlPanelForm)ctrl;
            }
            return null;
        }

        // We don't want to track designer propery changes as it
        // seems to have an effect that we don't like. When we load
        // the panel, it doesn't count as dirty. But when we get the
        // selection changed events, the panel is marked as dirty, 
        // unless we skip these properties
        private bool IsDesignerProperty(Component comp, GridItem gridItem, string parentLabel)
        {
            // For now, we'll just handle the the grid size
            if (((gridItem.Label == "Width" || gridItem.Label == "Height") && parentLabel == "GridSize") ||
                gridItem.Label == "GridSize" || gridItem.Label == "DrawGrid" || gridItem.Label == "SnapToGrid")
            {
                return true;
            }
            return false;
        }

        private bool IsControlParentInList(Control ctrl, List<Control> ctrlList)
        {
            // Walks up the ancestors of ctrl, comparing each parent by reference with the list
            // entries, and stops with false at a control without a parent or at the panel itself.
            // Example: for a button inside group G on the panel, a list holding G gives true on
            // the first step.
            if (ctrl.Parent == null || ctrl.Parent == CustomForm)  
                return false;

            foreach (Control searchCtrl in ctrlList)
            {
                if (ctrl.Parent == searchCtrl)
                    return true;
            }

            return IsControlParentInList(ctrl.Parent, ctrlList);
        }

        public void SetupZOrderUndo()
        {
            // While an undo is being replayed no z-order record is made, so the replay does not
            // add itself to the undo history.
            if (!bProcessingUndo)
            {
                // get selected controls in a list
                ISelectionService selectionSvc = (ISelectionService)rootDS.GetService(typeof(ISelectionService));
                ICollection selComponents = selectionSvc.GetSelectedComponents();
                if (selComponents.Count > 0)
                {
                    List<Control> selControls = new List<Control>();
                    if (selComponents.Count > 0)
                    {
                        foreach (object selObj in selComponents)
                        {
                            // Selected components that are not controls are skipped; a selection
                            // without any controls records nothing.
                            Control selCtrl = selObj as Control;
                            if (selCtrl != null)
                                selControls.Add(selCtrl);
                        }
                    }

                    // ensure that we actually have some controls to track
                    if (selControls.Count > 0)
                    {
                        Control[] controlArray = new Control[selControls.Count];
                        for (int i = 0; i < selControls.Count; i++)
                            controlArray[i] = (Control)selControls[i];

                        // The record is built from the selected controls and added to the shared
                        // Caretaker, and the panel is then flagged as changed.
                        UndoZOrder undoZOrder = new UndoZOrder(this, controlArray);
                        Caretaker.Instance.Add(undoZOrder);
                        CustomForm.PanelChanged = true ;
                    }
                }
            }
        }

        public void PreUndoProcessing()
        {
            // Must be paired with PostUndoProcessing, which restores the property editor selection
            // and clears this flag; until then z-order changes are not recorded.
            bProcessingUndo = true;
            PropertyEditor.SelectedObject = null; // Clear the property editor to ensure we get no responses or updates on the UI.
        }

        public void PostUndoProcessing()
        {
            // Put Back Selection
            PropertyEditor.SelectedObjects = GetSelectionArray();

            // The flag is cleared only after the property editor has its selection back, so any
            // work set off by that reassignment still sees an undo in progress.
            bProcessingUndo = false;
            // After an undo the panel is marked dirty and the cached selection info is refreshed
            // before subscribers are notified.
            SetDirty();
            _selectionInfo.Update();
            //Fire off any events that subscribe to this panel Undo
            da?.Invoke(this, new EventArgs());
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Without a designer host the panel is not being designed, so every key goes straight
            // to the base handling.
            if (host == null)
                return base.ProcessCmdKey(ref msg, keyData);

            ISelectionService selectionSvc = (ISelectionService)rootDS.GetService(typeof(ISelectionService));
            IComponentChangeService componentChangedSvc = (IComponentChangeService)rootDS.GetService(typeof(IComponentChangeService));

            // Only the bare arrow keys move controls, one pixel per press; keyData includes
            // modifier flags, so Shift+Up does not equal Keys.Up and is not handled here.
            bool handlingMove = false;
            int yOffset = 0;
            int xOffset = 0;

            if (keyData == Keys.Up)
            {
                // move up 1 pixel
                yOffset = -1;
                handlingMove = true;
            }
            else if (keyData == Keys.Down)
            {
                //move down 1 pixel
                yOffset = 1;
                handlingMove = true;
            }
            else if (keyData == Keys.Left)
            {
                // move left 1 pixel
                xOffset = -1;
                handlingMove = true;
            }
            else if (keyData == Keys.Right)
            {
                // move right 1 pixel
                xOffset = 1;
                handlingMove = true;
            }

            if (handlingMove)
            {
                // The property editor is emptied while controls move so it does not react to each
                // Location change, and it gets the selection back afterwards.
                ICollection selComponents = selectionSvc.GetSelectedComponents();
                PropertyEditor.SelectedObject = null; // Clear the property editor to ensure we get no responses or updates on the UI.

                // All moves from one key press happen inside a single designer transaction named
                // "Move Controls", so they form one unit of change.
                DesignerTransaction dt = host.CreateTransaction("Move Controls");
                // ctrlFound starts true and becomes false once a movable control is met; the panel
                // itself is never moved. If it is still true after the loop nothing moved, and the
                // transaction is cancelled rather than committed.
                bool ctrlFound = true;
                try
                {
                    foreach (object obj in selComponents)
                    {
                        if (obj is Control && !(obj is CustomControlPanel))
                        {
                            ctrlFound = false;

                            // Example: a control at (10,20) with Left pressed goes to (9,20). The
                            // changing and changed notifications bracket the assignment with the
                            // Location descriptor and old and new values, so component change
                            // listeners see the move.
                            Point oldPoint = ((Control)obj).Location;
                            Point point = oldPoint;
                            point.X += xOffset;
                            point.Y += yOffset;

                            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(obj.GetType());
                            PropertyDescriptor pdCtrl = pdc.Find("Location", false);

                            componentChangedSvc.OnComponentChanging(obj, pdCtrl);
                            ((Control)obj).Location = point;
                            componentChangedSvc.OnComponentChanged(obj, pdCtrl, oldPoint, point);
                        }
                    }

                    if (ctrlFound)
                        dt.Cancel();
                    else
                        dt.Commit();
                }
                finally 
                {
                    (dt as IDisposable)?.Dispose();
                }

                // After the selection is restored, returning true marks the arrow key as handled
                // so the base class does not process it as well.
                PropertyEditor.SelectedObjects = ((object[])selComponents);
                return true;
            }
            else if (keyData == Keys.F5) // Run Panel Context Menu
            {
                // F5 runs the panel, and the key is still passed on to the base handling
                // afterwards.
                OnRunPanel(null, null);
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        public void ShowMenu(Point pnt)
        {
            // Load up the Control Panel Context Menu
            menuPnt = pnt;

            // adjust for scrollbars and the extra window border area
            if (CustomForm != null)
            {
                Point p = form.DesktopLocation;
                // The client point is turned into a screen point by adding the border and title
                // size (Width minus ClientSize.Width, Height minus ClientSize.Height) and the
                // desktop location. Example: point (50,40), form 400x300 with client 384x261 at
                // (100,80) gives (166,159).
                pnt = new Point(pnt.X + form.Width - form.ClientSize.Width + p.X,
                        pnt.Y + form.Height - form.ClientSize.Height + p.Y);

                // The controls menu opens when the selection includes a control; otherwise the
                // panel menu opens.
                if (_selectionInfo.HasControl)
                {
                    UpdateControlsContextMenu();
                    controlsContextMenuStrip.Show(this, pnt);
                }
                else
                {
                    UpdatePanelContextMenu();
                    panelContextMenuStrip.Show(this, pnt);
                }
            }
        }

        private void UpdatePanelContextMenu()
        {   
            // Update Enabled Status of Controls and Panel Copy/Paste Menu
            if (insertToolStripMenuItem.DropDownItems.Count == 0)
                PopulateInsertMenu(insertToolStripMenuItem);

            pastePanelToolStripMenuItem.Enabled = CanPaste();
            pasteAsPanelToolStripMenuItem.Enabled = CanPasteAs();


            // The Paste As submenu is cleared and rebuilt on every opening, so it only lists state
            // variables from what is on the clipboard now.
            pasteAsPanelToolStripMenuItem.DropDownItems.Clear();

            if (CanPaste())
            {
                List<StateVariable> svList = GetPasteAsSVsFromClipboard();
                if (svList.Count > 0)
                {
                    CreatePasteAsToolMenuItems(svList, pasteAsPanelToolStripMenuItem);
                }
            }


            // disable importFromClipboardAsPanelToolStripMenuItem if no
            // controls exist on the clipboard
            importFromClipboardAsPanelToolStripMenuItem.DropDownItems.Clear();

            // The import submenu is only filled when the clipboard holds the named parameter
            // format and it decodes to at least one state variable; without that format the item
            // is disabled.
            if (Clipboard.ContainsData("LAHiQnetParameter"))
            {
                object data = Clipboard.GetData("LAHiQnetParameter");
                string strpClipboard = ExtractLADataFromClipboard(data);

                List<StateVariable> parametersDecoded = SV_XmlConverter.DecodeXml(strpClipboard);

                if (parametersDecoded.Count != 0)
                {
                    CreatePasteAsToolMenuItems(parametersDecoded, importFromClipboardAsPanelToolStripMenuItem);
                    importFromClipboardAsPanelToolStripMenuItem.Enabled = true;
                }
            }
            else
            {
                importFromClipboardAsPanelToolStripMenuItem.Enabled = false;
            }

            // Run Panel is enabled only when the access check allows this panel's id.
            runPanelToolStripMenuItem.Enabled = CheckPoint.IsAllowedCustomPanelAccess(form.FormId.ToString());
        }

        private void UpdateControlsContextMenu()
        {
            // Update Enabled Status of Controls and Panel Copy/Paste Menu
            var sel = (ISelectionService)host.GetService(typeof(ISelectionService));

            // Evaluates to false when the primary selection is not a TeltaNexControl, leaving the
            // container check as the only way to enable Insert.
            bool teltanexLocked = (sel.PrimarySelection as TeltaNexControl)?.TeltaNexLocked ?? false;
            // Insert is enabled when the selection has a container, or when the primary selection
            // is a locked TeltaNexControl.
            insertControlsToolStripMenuItem.Enabled = _selectionInfo.HasContainer ? true : teltanexLocked;

            if (insertControlsToolStripMenuItem.Enabled && insertControlsToolStripMenuItem.DropDownItems.Count == 0)
            {
                PopulateInsertMenu(insertControlsToolStripMenuItem);
            }


            cutToolStripMenuItem.Enabled = CanCut();
            copyToolStripMenuItem.Enabled = CanCopy();
            deleteToolStripMenuItem.Enabled = CanDelete();

            // Enable paste only if we are in a contaniner and have one thing
            // selected. We don't want to paste outside of a contaniner!
            bool enablePaste = CanPaste() && insertControlsToolStripMenuItem.Enabled && _selectionInfo.SelectionCount == 1;
            pasteControlToolStripMenuItem.Enabled = enablePaste;
            pasteAsControlToolStripMenuItem.Enabled = CanPasteAs();
            pasteAsControlToolStripMenuItem.DropDownItems.Clear();

            // The Paste As submenu is only filled when plain Paste is enabled, so it shares the
            // single-selection and insert-target rules.
            if (enablePaste)
            {
                // Update the paste as submenu with known types that can be pasted over.
                List<StateVariable> svList = GetPasteAsSVsFromClipboard();
                if (svList.Count > 0)
                {
                    CreatePasteAsToolMenuItems(svList, pasteAsControlToolStripMenuItem);
                }
            }

            // Update state of importfromClipboardMenu item.
            importFromClipboardAsControlToolStripMenuItem.DropDownItems.Clear();
            if (Clipboard.ContainsData("LAHiQnetParameter"))
            {
                object data = Clipboard.GetData("LAHiQnetParameter");
                string strpClipboard = ExtractLADataFromClipboard(data);

                List<StateVariable> parametersDecoded = SV_XmlConverter.DecodeXml(strpClipboard);

                // add to the Paste as submenu
                if (parametersDecoded.Count != 0)
                {
                    importFromClipboardControlToolStripMenuItem.Enabled = true;

                    // Import as a control submenu is only built for a single selection inside a
                    // container, while the plain import item is enabled whenever decoded
                    // parameters exist.
                    if (_selectionInfo.HasContainer && _selectionInfo.SelectionCount == 1)
                    {
                        CreatePasteAsToolMenuItems(parametersDecoded, importFromClipboardAsControlToolStripMenuItem);
                        importFromClipboardAsControlToolStripMenuItem.Enabled = true;
                    }
                    else
                    {
                        importFromClipboardAsControlToolStripMenuItem.Enabled = false;
                    }
                }
            }
            else
            {
                importFromClipboardControlToolStripMenuItem.Enabled = false;
                importFromClipboardAsControlToolStripMenuItem.Enabled = false;
            }

            // Export is shown only when preferences exist and enable parameter clipboard export,
            // and it is enabled only when the selection includes a state variable control.
            if (TeltaNexApplication.Preferences != null)
            {
                exportToClipboardToolStripMenuItem.Visible =  ((IGeneralSettingsPreferences)TeltaNexApplication.Preferences).EnableHiQExportParameterClipboards;
            }
            else
            {
                exportToClipboardToolStripMenuItem.Visible = false;
            }

            exportToClipboardToolStripMenuItem.Enabled = _selectionInfo.HasSVControl;

            duplicateToolStripMenuItem.Enabled = _selectionInfo.HasControl && !_selectionInfo.HasNonCopyPasteControl;
            duplicateSpecialToolStripMenuItem.Enabled = _selectionInfo.HasControl && !_selectionInfo.HasNonCopyPasteControl;

            copyVisualPropertoesToolStripMenuItem.Enabled = CanCopyVisual();
            // Pasting visual properties needs properties stored by an earlier copy, as well as a
            // selected TeltaNexControl.
            pasteVisualPropertiesStripMenuItem.Enabled = _selectionInfo.HasControl && GetSelectedTeltaNexControl() != null && _copyPasteProperties_Control != null;

            groupToolStripMenuItem.Enabled = CanGroupControls();
            ungroupToolStripMenuItem.Enabled = CanUngroupControls();
            alignmentToolStripMenuItem.Enabled = CanAlign();
            // Each align command needs two or more selected groups; the parent Alignment entry
            // follows CanAlign separately.
            alignLeftsMenuItem.Enabled = alignRightsMenuItem.Enabled = alignHorizontalCentersMenuItem.Enabled = 
                alignTopsMenuItem.Enabled =  alignBottomsMenuItem.Enabled = alignVerticalCentersMenuItem.Enabled = 
                SelectedGroups.Count > 1;

            sizeToolStripMenuItem.Enabled = CanSize();
            spacingToolStripMenuItem.Enabled = CanSpace();
            orderToolStripMenuItem.Enabled = CanOrder();

            morphToolStripMenuItem.DropDownItems.Clear();
            // The morph submenu lists each Basic toolbox type that differs from the current type,
            // is accepted by IsMorphTypeSupported and is allowed under the current parent; each
            // item's Tag holds the target Type for OnMorph.
            if (ValidMorph(sel))
            {
                morphToolStripMenuItem.Enabled = true;
                TeltaNexControl curr = ((TeltaNexControl)(sel.PrimarySelection));
                ToolboxItemCollection toolboxItemCollection = controlsToolbox.GetToolboxItems("Basic");
                foreach (ToolboxItem toolboxItem in toolboxItemCollection)
                {
                    // Toolbox entries are resolved to types by loading their assembly by name and
                    // looking up the type name inside it.
                    Assembly toolboxAssembly = Assembly.Load(toolboxItem.AssemblyName.Name);
                    Type toType = toolboxAssembly.GetType(toolboxItem.TypeName);
                    if (toType != curr.GetType() && curr.IsMorphTypeSupported(toType) &&
                        ControlFilteringHelper.IsControlAllowedInThisContext(toType.FullName, host, curr.Parent).Success)
                    {
                        ToolStripMenuItem morphitem = new ToolStripMenuItem(toolboxItem.DisplayName, toolboxItem.Bitmap, OnMorph);
                        morphitem.Tag = toType;
                        morphToolStripMenuItem.DropDownItems.Add(morphitem);
                    }
                }
            }
            else
            {
                morphToolStripMenuItem.Enabled = false;
            }



            readdressToolStripMenuItem.Enabled = CanReaddressControls();
            editParametersToolStripMenuItem.Enabled = _selectionInfo.HasSVControl && _selectionInfo.SelectionCount == 1 && _selectionInfo.HasAPS;
            removeParametersToolStripMenuItem.Enabled = _selectionInfo.HasSVControl && CanRemoveParameters();
            
            if (sel.PrimarySelection is IControlAttachMode attachmode)
            {
                attachAlertInfoToolStripMenuItem.Enabled = !string.IsNullOrEmpty(attachmode.AlertString) && !(attachmode.OverrideAlert);
            }
            else
            {
                attachAlertInfoToolStripMenuItem.Enabled = false;
            }
            collaborateToolStripMenuItem.Enabled = _selectionInfo.HasGraphCollaboration;

            customScaleToolStripMenuItem.Enabled = sel.PrimarySelection is Controls.ICustomScale;
            makeLabelToolStripMenuItem.Enabled = _selectionInfo.HasAttachedControls;

            // The vertex item is hidden and disabled by default and is only shown for a single
            // selected region button when the hit-test at the menu point gives an operation.
            regionVertexToolStripMenuItem.Enabled = false;
            regionVertexToolStripMenuItem.Visible = false;

            if (sel.SelectionCount == 1 && sel.PrimarySelection is IHProRegionButton)
            {
                IHProRegionButton button = sel.PrimarySelection as IHProRegionButton;
                // The stored menu point is converted into the button's designer control
                // coordinates before the vertex hit-test.
                Point point = OffsetControlPoint(button.DesignerControl, menuPnt);

                // Insert and Delete set the item text; None leaves the text as it was, but the
                // item then stays hidden.
                switch (button.GetVertexOperation(point))
                {
                    case VertexOperation.Insert:
                        regionVertexToolStripMenuItem.Text = "Insert Vertex";
                        break;
                    case VertexOperation.Delete:
                        regionVertexToolStripMenuItem.Text = "Remove Vertex";
                        break;
                }

                if (button.GetVertexOperation(point) != VertexOperation.None)
                {
                    regionVertexToolStripMenuItem.Enabled = true;
                    regionVertexToolStripMenuItem.Visible = true;
                }
            }


            verbsToolStripSeparator.Visible = false;

            // Verb items live between the two separators. Old ones are removed from the bottom up
            // so that each removal does not shift indices still to be visited. Example: separators
            // at 10 and 14 remove indices 13, 12 and 11.
            int verbBegin = controlsContextMenuStrip.Items.IndexOf(verbsToolStripSeparator);
            int verbEnd = controlsContextMenuStrip.Items.IndexOf(lastToolStripSeparator);
            // start one space above the last separator and populate the verbs
            // up to the second separator
            for (int i = verbEnd - 1; i > verbBegin; i--)
            {
                controlsContextMenuStrip.Items.RemoveAt(i);
            }

            bool foundHelp = false;
            if (_selectionInfo.SelectionCount == 1 && _selectionInfo.HasControl && sel.PrimarySelection != null)
            {
                // For a single selected control, that control designer's verbs are inserted right
                // after the verbs separator in collection order, and the separator becomes visible
                // only when at least one verb is added.
                IDesigner designer = host.GetDesigner(sel.PrimarySelection as IComponent);
                DesignerVerbCollection verbs = designer.Verbs;

                int verbPos = verbBegin + 1;
                foreach (DesignerVerb verb in verbs)
                {
                    if (verb.Text == "Help")
                        foundHelp = true;
                    verbsToolStripSeparator.Visible = true;

                    AddVerbMenu(verb, verbPos);
                    verbPos++;
                }
            }

            // When a verb named "Help" was added, the fixed Help item and the last separator are
            // hidden so the menu has only one help entry.
            helpControlsToolStripMenuItem.Visible = !foundHelp;

            lastToolStripSeparator.Visible = !foundHelp;
        }

        private void CreatePasteAsToolMenuItems(List<StateVariable> svList, ToolStripMenuItem toolStripItem)
        {
            ISelectionService selectionService = (ISelectionService)GetService(typeof(ISelectionService));
            // The primary selection is passed on as the preferred parent for created controls, and
            // the cursor's screen position at build time is passed along with the state variables.
            Control primarySelection = selectionService.PrimarySelection as Control;

            StateVariableControlContextMenu svMenu = new StateVariableControlContextMenu(host);
            svMenu.PreferredParentControl = primarySelection;
            // The created items are appended, not replacing existing ones, so callers clear the
            // submenu before calling this.
            List<ToolStripMenuItem> toolStripMenuItems = svMenu.CreateControlMenuItems(svList, Cursor.Position);

            foreach (var toolStripMenuItem in toolStripMenuItems)
            {
                toolStripItem.DropDownItems.Add(toolStripMenuItem);
            }
        }

        private List<StateVariable> GetPasteAsSVsFromClipboard()
        {
            // Reads the designer component clipboard format as bytes, turns it into a string and
            // parses state variables from it; when the format is missing an empty list is
            // returned, so callers can simply test Count.
            object data = Clipboard.GetData("CF_DESIGNERCOMPONENTS_V2");
            if (data != null)
            {
                byte[] ba = data as byte[];
                string xmlString = StringHelper.ByteArrayToString(ba);

                return GetPasteAsSVFromString(xmlString);
            }

            return new List<StateVariable>();
        }


    }
}
