/*
 * Records designer changes to the panel's controls as undo data, keeps a per-control history of
 * parent containers, and turns context-menu clicks into the layout and ordering commands. It also
 * inserts new controls through designer transactions, either at a clicked point or at the first
 * free spot on the form, and copies the whole panel onto a new form along with its grouping
 * structure. ComponentChanged fills the parallel lists transCtrls and transData, reads
 * ctrlsParentHash and sets transactionType, with bProcessingUndo suppressing all recording.
 * HostForm duplicates the group trees before it copies any control and rebuilds them only after
 * every control exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics;
using System.Drawing.Design;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ControlPanels.Properties;
using EventLog;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Components;
using TELTANEX.VALRIBEX.Components.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Caliburn.Micro;
using Utilities;
using ContextMenu = System.Windows.Forms.ContextMenu;
using MenuItem = System.Windows.Forms.MenuItem;
using Point = System.Drawing.Point;
using UserControl = System.Windows.Controls.UserControl;


namespace TELTANEX.VALRIBEX.Components

{
    /// <summary>
    /// Custom Control Panel Designer Form and Custom Control Panel Designer Class.
    /// </summary>
    ///

    public partial class ControlPanelForm: LegacyScreen,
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
        ISupportMenu,
        IUndoControl,
        ISupportLayout<Point>,
        IHandle<SelectionEvent>,
        IHavePanelPresets
    {

        /// <summary>
        /// Handles the designer's component-change notifications. Location changes become move
        /// records, Size, Width and Height changes become size records, and state-variable changes
        /// become undo entries. GridSize and Panel Name changes on the panel form are applied, and
        /// the panel is flagged as changed unless an early return cuts the call short.
        /// </summary>
        void ComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            // A notification with no member describes a change to the whole component, which this
            // handler has nothing to record for, so it also returns before the dirty flag is set.
            if (e.Member == null)
                return;
            // While an undo or redo is being applied, the changes it causes must not be recorded
            // again. Because of this return, the later !bProcessingUndo tests are always true.
            if (bProcessingUndo) return;
            if (e.Member.DisplayName.Equals("Location") &&
                e.Member.Category.Equals("Layout") && !bProcessingUndo)
            {
                // With transactionType 1, moves are not recorded and the handler returns before
                // the panel is flagged as changed.
                if (transactionType == 1)
                    return;
                // From -1, the first move sets the type to 3. Any other value except 3, such as 4
                // after a resize, becomes 0, so a transaction holding both moves and resizes ends
                // at 0.
                if (transactionType == -1)
                    transactionType = 3;
                else if (transactionType != 3)
                    transactionType = 0;

                if (this.transCtrls != null && ((Point)e.OldValue) != ((Point)e.NewValue))
                {
                    // Moves of TeltaNexTabPage2 components are not recorded, although the grid is
                    // still refreshed below.
                    if (!(e.Component is TeltaNexTabPage2))
                    {
                        this.transCtrls.Add((Control)e.Component);
                        // The old parent defaults to the designed form. When the parent table has
                        // an entry for the control, its oldParent is used instead, so undoing a
                        // drag that also changed container can return the control to where it was.
                        var oldParent = (Control)form;

                        if (ctrlsParentHash.ContainsKey(e.Component))
                        {
                            oldParent = ((ControlParentHistory)ctrlsParentHash[e.Component]).oldParent;
                        }

                        // The move record is appended to transData at the same index as its
                        // control in transCtrls. The size branch below depends on that pairing.
                        var movementData = new UndoMove.MoveData(((Point)e.OldValue),((Point)e.NewValue), oldParent);                        

                        this.transData.Add(movementData);
                    }



                }



                PropertyEditor.RefreshGrid();
            }
            else if ((e.Member.DisplayName.Equals("Size") ||
                e.Member.DisplayName.Equals("Width") ||
                e.Member.DisplayName.Equals("Height")) &&
                e.Member.Category.Equals("Layout") && !bProcessingUndo)
            {
                // This is the same gate as for moves: with transactionType 1, size changes are
                // neither recorded nor flagged.
                if (this.transactionType == 1)
                    return;
                // A first resize turns -1 into 4, and a resize inside a transaction of another
                // kind turns it into 0.
                if (transactionType == -1)
                    transactionType = 4;
                else if (this.transactionType != 4)
                    transactionType = 0;

                // A Width or Height notification carries only one int, so the other dimension is
                // read from the control's current size to build full Size values.
                Control sizedCtrl = (Control)e.Component;
                Size from;
                Size to;

                // Example: a Width change from 80 to 120 on a control 30 high gives from = 80x30
                // and to = 120x30.
                if (e.Member.DisplayName.Equals("Width"))
                {
                    from = new Size(((int)e.OldValue), sizedCtrl.Height);
                    to = new Size(((int)e.NewValue), sizedCtrl.Height);
                }
                else if (e.Member.DisplayName.Equals("Height"))
                {
                    from = new Size(sizedCtrl.Width, ((int)e.OldValue));
                    to = new Size(sizedCtrl.Width, ((int)e.NewValue));
                }
                else if (e.OldValue != null && e.NewValue != null)
                {
                    from = (Size)e.OldValue;
                    to = (Size)e.NewValue;
                }
                else
                {
                    // A Size notification that lacks either value falls back to 100x100 for both
                    // ends, so from and to are equal.
                    from = new Size(100, 100);
                    to = new Size(100, 100);
                }
                if (this.transCtrls != null)
                {
                    // Only one size record is kept per control in the lists. The lambda's index i
                    // relies on transData[i] belonging to transCtrls[i], so a control that so far
                    // has only move records still gets a new size record.
                    if (!this.transCtrls.Where((c, i) => c == sizedCtrl && transData[i] is UndoSize.SizeData).Any())
                    {
                        if (transactionType != 0)
                            transactionType = 4;
                        this.transCtrls.Add(sizedCtrl);

                        // The record also keeps the control's location at the moment of the first
                        // size change.
                        UndoSize.SizeData size = new UndoSize.SizeData(from, to, sizedCtrl.Location);

                        this.transData.Add(size);
                    }
                    else
                    {
                        // A control that already has a size record only gets its target size
                        // updated, so the record keeps the first starting size and the last new
                        // size. Example: Width 80→100 and then 100→120 leaves one record from 80
                        // to 120.
                        if (transactionType == 4 || transactionType == 0)
                        {
                            // This relies on transData[i] belonging to transCtrls[i]. Entries
                            // recorded as moves are skipped.
                            for (int i = 0; i < transCtrls.Count; i++)
                            {
                                if (sizedCtrl == transCtrls[i])
                                {
                                    if (!(transData[i] is UndoSize.SizeData))
                                        continue;
                                    UndoSize.SizeData size = (UndoSize.SizeData)transData[i];
                                    size.newSize = to;
                                    break;
                                }
                            }
                        }
                    }
                }



                PropertyEditor.RefreshGrid();
            }
            else if (e.Member.Name.Equals("StateVariableItems") ||
                e.Member.DisplayName.Equals("State Variable Items"))
            {
                if (!bProcessingUndo)
                {
                    // State-variable attachment changes bypass the transaction lists and go
                    // straight to the caretaker as their own undo entry. Selection info and the
                    // grid are then refreshed so commands and properties reflect the new
                    // attachment.
                    var undoAttach = new UndoSVAttach(this, (IHProSVControl)e.Component, (StateVariableItem[])e.OldValue, (StateVariableItem[])e.NewValue);

                    Caretaker.Instance.Add(undoAttach);

                    this.UpdateSelectionInfo();
                    this.PropertyEditor.RefreshGrid();
                }
            }

            // This check runs whatever branch above matched, and it applies only to changes on the
            // panel form itself.
            if (e.Component == this.CustomForm)
            {
                if (e.Member.DisplayName.Equals("GridSize"))
                {
                    // gridSize mirrors the form's GridSize property.
                    this.gridSize = (Size)e.NewValue;
                }
                else if (e.Member.DisplayName.Equals("Panel Name"))
                {
                    // Rename the customer control panel.
                    try
                    {
                        ControlPanels.CustomPanelModel.Instance.RenamePanel((String)e.OldValue, (String)e.NewValue);
                    }
                    catch (System.Exception ex)
                    {
                        StringBuilder sb = new StringBuilder();

                        sb.AppendFormat("Unable to change PanelName property.  Exception: " + ex.Message);

                        new global::Utilities.Dialog<global::Utilities.Answer>(DialogType.Warning_OK, "Panel Name", sb.ToString(), global::Utilities.Answer.OK);

                        // If the model refuses the rename, a warning shows the exception message
                        // and PanelName is put back to the old value, so the form and the model
                        // keep the same name.
                        CustomForm.PanelName = (String)e.OldValue;
                    }

                    this.Update();
                }
            }

#region 4.1XX - hack for CCP dirty bit gummed up.
            // The panel is flagged as changed on every call that reaches this line, including
            // changes to members that no branch above handles.
            this.CustomForm.PanelChanged = true;
#endregion
                    
        }

        #region For Undo functionality

        /// <summary>
        /// Keeps a two-step parent history per control in ctrlsParentHash. A control seen for the
        /// first time gets an entry built from its current parent, and each later call shifts
        /// currentParent into oldParent before storing the new parent. Example: an entry with
        /// currentParent = form, after a move into a frame, ends with oldParent = form and
        /// currentParent = frame, which ComponentChanged reads for move records.
        /// </summary>
        public void UpdateControlParentHistory(Control ctrl)
        {
            // When the table is null, no history is kept and the move branch falls back to the
            // form as the old parent.
            if (this.ctrlsParentHash != null)
            {
                if (ctrlsParentHash.ContainsKey(ctrl))
                {
                    var parentHistory = (ControlParentHistory)ctrlsParentHash[ctrl];

                    parentHistory.oldParent = parentHistory.currentParent;
                    parentHistory.currentParent = ctrl.Parent;
                }
                else
                {
                    ControlParentHistory newParentHistory = new ControlParentHistory(ctrl.Parent);
                    ctrlsParentHash.Add(ctrl, newParentHistory);
                }
            }
        }

        /// <summary>
        /// ParentChanged handler. A control that was removed (null parent) is not recorded, so its
        /// history keeps the last container it actually had.
        /// </summary>
        void Control_ParentChanged(object sender, EventArgs e)
        {
            var control = sender as Control;

            if (control != null && control.Parent != null)
            {
                UpdateControlParentHistory(control);
            }
        }

        /// <summary>
        /// Seeds the parent table for every control on the form at any depth. Each control's
        /// children are recorded before the control itself, so nested controls have entries before
        /// any move is recorded.
        /// </summary>
        void SetupParentTable()
        {
            foreach (Control ctrl in form.Controls)
            {
                this.AddChildrenToParentTable(ctrl);
                Control_ParentChanged(ctrl, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Recurses through the child collections in the same children-first order as
        /// SetupParentTable.
        /// </summary>
        void AddChildrenToParentTable(Control parentCtrl)
        {
            foreach (Control ctrl in parentCtrl.Controls)
            {
                this.AddChildrenToParentTable(ctrl);
                Control_ParentChanged(ctrl, EventArgs.Empty);
            }
        }

        #endregion

        /// <summary>
        /// the host calls this upon selection.  Gathers all parents, all components and their listeninfo
        /// </summary>
        private void UpdateSelectionInfo()
        {
            // After the selection snapshot is refreshed, WPF is asked to requery CanExecute on its
            // commands, and a clipboard notification is published so that clipboard-related UI
            // re-evaluates.
            _selectionInfo.Update();

            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
            _eventAggregator.Publish(new NotifyClipboardMessages(), null);
        }

        /// <summary>
        /// The root designer calls this prop to detect whether we want to process our ribbon logic
        /// here or elsewhere
        /// </summary>
        public bool HasSelectedControls
        {
            // Reports false until _selectionInfo exists.
            get { return _selectionInfo != null && _selectionInfo.HasControl; }
        }

        /// <summary>
        /// The menu handlers from here down hold no logic of their own: each forwards its click to
        /// the matching align, size, spacing or order command.
        /// </summary>
        void alignToGridMenuItem_Click(object sender, EventArgs e)
        {
            AlignToGridCommand();
        }

        void alignLeftsMenuItem_Click(object sender, EventArgs e)
        {
            AlignLeftCommand();
        }

        void alignHorizontalCentersMenuItem_Click(object sender, EventArgs e)
        {
            AlignHorizontalCenterCommand();
        }

        void alignRightsMenuItem_Click(object sender, EventArgs e)
        {
            AlignRightCommand();
        }

        void alignTopsMenuItem_Click(object sender, EventArgs e)
        {
            AlignTopCommand();
        }

        void alignVerticalCentersMenuItem_Click(object sender, EventArgs e)
        {
            AlignVerticalCenterCommand();
        }

        void alignBottomsMenuItem_Click(object sender, EventArgs e)
        {
            AlignBottomCommand();
        }

        void sizeToGridMenuItem_Click(object sender, EventArgs e)
        {
            SizeToGridCommand();
        }

        void makeSameWidthMenuItem_Click(object sender, EventArgs e)
        {
            MakeSameWidthCommand();
        }

        void makeSameHeightMenuItem_Click(object sender, EventArgs e)
        {
            MakeSameHeightCommand();
        }

        void makeSameSizeMenuItem_Click(object sender, EventArgs e)
        {
            MakeSameUniformCommand();
        }

        void makeHorizontalSpaceEqualMenuItem_Click(object sender, EventArgs e)
        {
            MakeHorizontalSpacingEqualCommand();
        }

        void increaseHorizontalSpaceMenuItem_Click(object sender, EventArgs e)
        {
            IncreaseHorizontalSpacingCommand();
        }

        void decreaseHorizontalSpaceMenuItem_Click(object sender, EventArgs e)
        {
            DecreaseHorizontalSpacingCommand();
        }

        void removeHorizontalSpaceMenuItem_Click(object sender, EventArgs e)
        {
            // The "remove space" items map to the Concatenate spacing commands, and the vertical
            // one below does the same.
            ConcatenateHorizontalSpacingCommand();
        }

        void makeVerticalSpaceEqualMenuItem_Click(object sender, EventArgs e)
        {
            MakeVerticalSpacingEqualCommand();
        }

        void increaseVerticalSpaceMenuItem_Click(object sender, EventArgs e)
        {
            IncreaseVerticalSpacingCommand();
        }

        void decreaseVerticalSpaceMenuItem_Click(object sender, EventArgs e)
        {
            DecreaseVerticalSpacingCommand();
        }

        void removeVerticalSpaceMenuItem_Click(object sender, EventArgs e)
        {
            ConcatenateVerticalSpacingCommand();
        }

        void bringToFrontMenuItem_Click(object sender, EventArgs e)
        {
            BringToFrontCommand();
        }

        void sendToBackMenuItem_Click(object sender, EventArgs e)
        {
            SendToBackCommand();
        }

        /// <summary>
        /// Runs the readdress wizard on this panel. Setup must come before RunWizard, and Cleanup
        /// follows it.
        /// </summary>
        private void OnReaddressControls(object sender, EventArgs e)
        {
            var wizard = new PanelReaddressWizard();

            wizard.Setup(this);
            wizard.RunWizard(true);
            wizard.Cleanup();
        }

        /// <summary>
        /// Undo and Redo go through the designer menu command service as the standard commands.
        /// </summary>
        public void OnUndo(object sender, EventArgs e)
        {
            this.menuService.GlobalInvoke(StandardCommands.Undo);
        }

        public void OnRedo(object sender, EventArgs e)
        {
            this.menuService.GlobalInvoke(StandardCommands.Redo);
        }

        void OnClickHelp(object sender, EventArgs e)
        {
            Help.ShowHelp(this, global::Utilities.TeltaNexApplication.HelpNameSpace, "/Custom_Panels_Operation.htm");
        }

        /// <summary>
        /// While this panel has focus, the toolbox from the root design surface points at it.
        /// OnLostPanelFocus clears that link.
        /// </summary>
        public void OnSetPanelFocus()
        {
            ControlsToolbox ct = (ControlsToolbox)this.rootDS.GetService(typeof(IToolboxService));
            if (ct != null)
            {
                ct.designForm = this;
            }
        }

        public void OnLostPanelFocus()
        {
            if (this.rootDS != null)
            {
                ControlsToolbox ct = (ControlsToolbox)rootDS.GetService(typeof(IToolboxService));
                if (ct != null)
                {
                    ct.designForm = null;
                }
            }
        }

        #region IThinkICan
        /// <summary>
        /// Scans for the first spot where the control overlaps no other control on the form. It
        /// steps 5 pixels right along a row, and on overflow returns to startx and moves 5 pixels
        /// down, within the form size less CUSTOMPANEL_UNDOPROPERTIESCHANGE. The start point is
        /// returned when no spot fits. Example: with bounderWidth 300, a 100-wide control and
        /// startx 10, x runs 10, 15, …, 200; at 205 the right edge is 305, so x resets to 10 and y
        /// grows by 5.
        /// </summary>
        private Point FindOpenLocation(Control ctrl,int startx, int starty)
        {
            int ctrlWidth = ctrl.Width;
            int ctrlHeight = ctrl.Height;
            int bounderWidth = this.form.Width - CUSTOMPANEL_UNDOPROPERTIESCHANGE;
            int bounderHeight = this.form.Height - CUSTOMPANEL_UNDOPROPERTIESCHANGE;
            for (int x = startx, y = starty; x < bounderWidth && y < bounderHeight; x += 5)
            {
                // Only direct children of the form are compared, and the control being placed is
                // skipped.
                bool control_overlaps = false;
                if ((x + ctrl.Width) > bounderWidth)
                {
                    x = startx;
                    y += 5;
                }
                // Once the control's bottom edge would pass the bound, no row remains, and the
                // scan ends with the fallback.
                if (y + ctrl.Height > bounderHeight)
                {
                    break;
                }
                Rectangle compare = new Rectangle(x, y, ctrlWidth, ctrlHeight);
                foreach (Control c in form.Controls)
                {
                    if (c != ctrl)
                    {
                        Rectangle current = new Rectangle(c.Location, c.Size);
                        if (current.IntersectsWith(compare))
                            control_overlaps = true;
                    }
                }
                if (!control_overlaps)
                    return new Point(x, y);
            }
            return new Point(startx, starty);
        }
        #endregion

        /// <summary>
        /// This is triggered by a click when the _controlToInsertOnNextClick was set.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        /// 
        private void OnMouseUp(object sender, MouseEventArgs args)
        {
            // When a control is armed for insertion, the deepest container under the click and a
            // point within it are resolved, and the control is inserted there.
            if (_controlToInsertOnNextClick != null)
            {
                // Look for a valid parent control.
                Control parent;
                Point point;

                ControlPanels.NestedControlTranslator.GetDeepestParentControlAtPoint(this.CustomForm, args.Location, out parent, out point);

                // Create a new control at the correct position.
                this.InsertControl(_controlToInsertOnNextClick.GetType(this.Host), point, parent);
            }

            // The mouse handler is disabled after each mouse-up, whether or not a control was
            // inserted.
            _mouseEvents.IsEnabled = false;
        }


        #region IInsertControls Members

        /// <summary>
        /// The point (-1, -1) tells the full overload to search for an open location, and the panel
        /// form becomes the parent.
        /// </summary>
        public void InsertControl(Type type)
        {
            this.InsertControl(type, new Point(-1, -1), (Control)this.CustomForm);
        }


        /// <summary>
        /// Checks the filter for this type and parent first and shows the explanation when the
        /// control is refused. Otherwise, one designer transaction creates, places, names and
        /// attaches the control, adds it to the parent and commits, and the new control then
        /// becomes the selection.
        /// </summary>
        public void InsertControl(Type type, Point pnt, Control parent, string name = null, IDeviceStateVariable attachSV = null)
        {
            GuardMethodResults res = ControlFilteringHelper.IsControlAllowedInThisContext(type.FullName, this.host, parent);

            if (res.Success)
            {
                using (DesignerTransaction transaction = this.host.CreateTransaction("Insert Control"))
                {
                    try
                    {
                        // The static flag stays set while the control is created and configured,
                        // and the finally block clears it even when an exception escapes.
                        TeltaNexControl.CreatingControlOnCCPanel = true;

                        // Create a new control using the host.
                        Control ctrl = (Control)this.host.CreateComponent(type);

                        // Set the control location.
                        if (pnt == new Point(-1, -1))
                            ctrl.Location = FindOpenLocation(ctrl,
                            CUSTOMPANEL_UNDOPROPERTIESCHANGE,
                            CUSTOMPANEL_UNDOPROPERTIESCHANGE);
                        else
                            ctrl.Location = pnt;

                        // Add the control to the root design surface component container.
                        rootDS.ComponentContainer.Add(ctrl);

                        // Get the reference service and update the control name.
                        IReferenceService refServ = (IReferenceService)this.rootDS.GetService(typeof(IReferenceService));
                        // Text takes the name the reference service gives the new component. A
                        // name passed by the caller then replaces the control and site names, but
                        // not Text.
                        ctrl.Text = refServ.GetName(ctrl);

                        if (!String.IsNullOrEmpty(name))
                        {
                            ctrl.Name = name;
                            ctrl.Site.Name = name;
                        }

                        // Only TeltaNexSVControl instances attach the passed state variable, and
                        // other types ignore it.
                        if (attachSV != null)
                        {
                            var sv = ctrl as TeltaNexSVControl;
                            if (sv != null)
                                sv.Attach(new StateVariableItem(attachSV as StateVariable));
                        }
                        ctrl.Show();
                        // idx is read before Add, so it is the index the new control takes at the
                        // end of the collection. BringToFront then raises that control to the top
                        // of the z-order.
                        int idx = parent.Controls.Count;
                        parent.Controls.Add(ctrl);

                        //bring the new control to front
                        parent.Controls[idx].BringToFront();

                        // Commit the transaction.
                        transaction.Commit();

                        // Get the selection service.
                        ISelectionService selectionService = (ISelectionService)this.rootDS.GetService(typeof(ISelectionService));

                        // Create an array containing the control to select.
                        object[] components = new object[] { ctrl };

                        // Select the new control.
                        selectionService.SetSelectedComponents(components);

                        // A device frame is handed the panel form through its changed callback
                        // once it has been selected.
                        if (ctrl is TeltaNexDeviceFrame)
                        {
                            ((ctrl as TeltaNexDeviceFrame)).SetCustomPanelChangedCallback(this.form);                        
                        }

                    }
                    catch
                    {
                        throw;
                    }
                    finally
                    {
                        TeltaNexControl.CreatingControlOnCCPanel = false;
                    }
                }
            }
            else
            {
                // Not allowed.

                new global::Utilities.Dialog<global::Utilities.Answer>(DialogType.Warning, "Invalid Drop", res.AggregatedExplanation, global::Utilities.Answer.OK);
            }
        }


        #endregion

        #region IEdit Members

        /// <summary>
        /// Updates the caption and renames the panel in the model. Unlike the Panel Name branch of
        /// ComponentChanged, a failed rename is not caught here.
        /// </summary>
        public void UpdatePanelName(string oldName, string newName)
        {
            this.Text = newName;

            ControlPanels.CustomPanelModel.Instance.RenamePanel(oldName, newName);
        }

        #endregion

        /// <summary>
        /// Gathers depth-first: each control's children are added before the controls at this
        /// level, so deeper IGroupable controls appear earlier. Every item in controlList must be a
        /// Control because of the foreach cast.
        /// </summary>
        private void GatherIGroupableControls(IEnumerable controlList, ref List<IGroupable> iGroupableList)
        {
            foreach (Control control in controlList)
            {
                GatherIGroupableControls(control.Controls, ref iGroupableList);
            }

            iGroupableList.AddRange(controlList.OfType<IGroupable>());
        }

        /// <summary>
        /// Copies the current panel form onto newForm. It duplicates the group trees from the old
        /// controls, copies form properties, recreates each top-level control through the host and
        /// copies its state, then rebuilds grouping on the new controls. Finally it selects
        /// newForm, calls its hosted callback and returns it.
        /// </summary>
        private CustomControlPanel HostForm(CustomControlPanel newForm)
        {

            var objects = new object[1];

            var selProvider = (ISelectionService)this.host.GetService(typeof(ISelectionService));
            var changeProvider = (IComponentChangeService)this.host.GetService(typeof(IComponentChangeService));

            // The group trees are duplicated from the original controls before any copy exists.
            // InsertCopiedControlsIntoCopiedGroupStructure later fills them with the new controls.
            var groupsRef = DuplicateGroupStructureForControls(form.Controls);

            newForm.BackColor = form.BackColor;
            newForm.BackgroundImage = form.BackgroundImage;
            newForm.BackgroundImageLayout = form.BackgroundImageLayout;
            newForm.FormBorderStyle = form.FormBorderStyle;
            newForm.Font = form.Font;
            newForm.ForeColor = form.ForeColor;
            newForm.Text = form.Text;
            newForm.PanelName = form.PanelName;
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
            newForm.Name = form.Name;
            newForm.Icon = form.Icon;
            
            newForm.Size = form.Size;
            // An existing FormId is rebuilt from its string form, and a form with none gets a
            // fresh id from the model.
            if (form.FormId != null)
            {
                newForm.FormId = FormId.FromString(form.FormId.ToString());
            }
            else
            {
                newForm.FormId = ControlPanels.CustomPanelModel.Instance.CreateNewCustomPanelFormId();
            }
            newForm.PanelPresets = form.PanelPresets;
            newForm.PanelType = form.PanelType;

            foreach (Control control in form.Controls)
            {
                Type tp = control.GetType();
                INameCreationService nameCreation = (INameCreationService)this.host.GetService(typeof(INameCreationService));
                string ctrlName = control.Name;
                bool skipDeviceButtonHook = true;
                Control newCtrl = null;

                // Handle the case where the old control has an invalid name (bad input on customer panel files).
                if (String.IsNullOrEmpty(ctrlName) || host.Container.Components[control.Name] != null)
                {
                    // An empty name, or one already used in the host container, is replaced. The
                    // host assigns a name on CreateComponent, and that site name overwrites
                    // CreateName's result. Only renamed controls run with skipDeviceButtonHook
                    // false.
                    ctrlName = nameCreation.CreateName(host.Container, tp);
                    newCtrl = (Control)this.host.CreateComponent(tp);
                    ctrlName = newCtrl.Site.Name;
                    skipDeviceButtonHook = false;

                    EventLog.TeltaNexLog.Log(0, logType.VALRIBEX, logCategory.Designer, logPriority.Low, DateTime.Now, "Invalid Control Name", "Designer automatically renamed control of type " + tp.ToString() + " because it has an invalid or duplicate name.");
                }
                else
                {
                    newCtrl = (Control)this.host.CreateComponent(tp, ctrlName);
                }

                try
                {
                    // If the control is Discreet Groupable then copy.  If not, leave alone.
                    if (newCtrl is IDiscreetGroupable)
                    {
                        (newCtrl as IDiscreetGroupable).ParentGuid = (control as IDiscreetGroupable).ParentGuid;
                    }

                    // FixedVerbs is true only while the tab control is being added to the form,
                    // and it is reset right after.
                    if (newCtrl is TeltaNexTabControl2)
                    {
                        (newCtrl as TeltaNexTabControl2).FixedVerbs = true;
                    }
                    
                    // Now add the control - Windows Forms may go off with it and clone it or something.
                    newForm.Controls.Add(newCtrl);

                    if (newCtrl is TeltaNexTabControl2)
                    {
                        (newCtrl as TeltaNexTabControl2).FixedVerbs = false;
                    }

                    if (newCtrl is IXMLSerializableControl)
                    {
                        // LiveControl is cleared on the new copy before its state is copied from
                        // the original.
                        if (newCtrl is TeltaNexSVControl)
                        {
                            (newCtrl as IHProSVControl).LiveControl = false;
                        }
                        else if (newCtrl is IHProContainer)
                        {
                            (newCtrl as IHProContainer).LiveControl = false;
                        }
                        
                        TeltaNexControlHelper.CopySerializableControl(newCtrl, (IXMLSerializableControl)control, true, skipDeviceButtonHook);
                    }
                    else
                    {
                        TeltaNexControlHelper.CopyControl(newCtrl, control, true, this.host);
                    }

                    newCtrl.Show();

                    // The user-object count is checked after each control. Exceeding the limit is
                    // raised as a Win32Exception, so the first catch closes and disposes newForm,
                    // logs, warns and rethrows. Any other exception is only logged, and the loop
                    // goes on with the next control, which stays on the form.
                    if (UserObjectInterop.GetUserObjectCount() > UserObjectInterop.SafeWindowsUserObjectLimit)
                    {
                        throw new Win32Exception("Windows Handle count exceeded");
                    }
                }
                catch (Win32Exception wx)
                {
                    newForm.Close();
                    newForm.Dispose();
                    EventLog.TeltaNexLog.Log(wx);
                    UserObjectInterop.ShowWarningDialog();
                    throw;
                }
                catch (Exception ex)
                {
                    Foundation.ExceptionTracker.Send(ex);
                    EventLog.TeltaNexLog.Log(ex);
                }
            }

            // Once every control exists, the duplicated group trees take in the new controls and
            // receive fresh guids.
            InsertCopiedControlsIntoCopiedGroupStructure(((Control)newForm).Controls, groupsRef);

            objects[0] = newForm;
            // You have to call the reset function BEFORE you call the mass add function.
            selProvider.SetSelectedComponents(null);
            // newForm becomes the only selected component before FormHostedCallback runs on it.
            selProvider.SetSelectedComponents(objects, SelectionTypes.Click);

            newForm.FormHostedCallback();

            return newForm;
        }

        /// <summary>
        /// For each copied top-level group, every gathered control is offered to the group
        /// structure as IDiscreetGroupable, which is null for other types. Guids for that tree are
        /// generated once, after its inserts, so the work grows as groups times controls.
        /// </summary>
        private void InsertCopiedControlsIntoCopiedGroupStructure(IEnumerable newControls, IEnumerable<IGroupable> copiedTopLevels)
        {
            var iGroupableList = new List<IGroupable>();
            GatherIGroupableControls(newControls, ref iGroupableList);

            foreach (IGroupable copiedTopLevel in copiedTopLevels)
            {
                foreach (IGroupable newControl in iGroupableList)
                {
                    GroupOwner.InsertDiscreetItemsIntoGroupStructure(copiedTopLevel, newControl as IDiscreetGroupable);
                }

                // This method is performances intensive and needs to be called only at the very end of the process.
                GroupOwner.GenerateNewGuidsForGroupingTree(copiedTopLevel);
            }
        }

        /// <summary>
        /// Collects groupable controls at every depth, finds their top-level group owners and
        /// returns a duplicate of those trees, which HostForm keeps until the new controls exist.
        /// </summary>
        private IEnumerable<IGroupable> DuplicateGroupStructureForControls(IEnumerable controlList)
        {
            var iGroupablefromGroupables = new List<IGroupable>();
            GatherIGroupableControls(controlList, ref iGroupablefromGroupables);

            var topLevels = GroupOwner.GetGroupOwnersForSet(iGroupablefromGroupables);

            return GroupOwner.DuplicateGroupStructure(topLevels);
        }

    }
}
