/*
 * Hosts a Windows Forms design surface for one custom control panel and carries out the editing
 * commands offered by the ribbon and context menus. These include cut, copy, paste, delete,
 * select-all, grouping, duplication, visual-property copy and paste, z-order changes and parameter
 * editing. Each command reads the current selection from the designer's ISelectionService. It
 * either invokes a standard designer command through the menu command service or does the work
 * itself. Most changes are recorded as undo actions, either with the shared Caretaker or through
 * the form's own undo helpers, before or after the change as each command requires. Copied visual
 * properties live in static fields, so one panel can paste what another panel copied.
 */
using Caliburn.Micro;
using ControlPanels;
using TELTANEX.VALRIBEX.Components.Interfaces;
using TELTANEX.VALRIBEX.Components.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using global::Foundation;
using global::Foundation.Events;
using global::Foundation.Interfaces;
using global::Utilities;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Controls.Interfaces;
using TELTANEX.VALRIBEX.Controls.ViewModels;
using TELTANEX.VALRIBEX.Graphs;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using ISupportLayout = TELTANEX.VALRIBEX.Controls.ISupportLayout<System.Drawing.Point>;
using MenuCommandService = TELTANEX.VALRIBEX.Components.Services.MenuCommandService;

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
        IDisposable,
        IMustDieFirst,
        ICanCloseDuringActivation,
        IServiceContainer,
        ISupportMenu,
        IUndoControl,
        ISupportLayout,
        IHandle<SelectionEvent>,
        IHavePanelPresets
    {
        private const int MOUSEACTIVATE = 0x0021;

        private const int WM_CLOSE = 0x0010;

        #region local vars
        // custom panel messages for undos
        private const int CUSTOMPANEL_COMPLEX = 0;
        private const int CUSTOMPANEL_UNDOCREATE = 1;
        private const int CUSTOMPANEL_UNDODELETE = 2;
        private const int CUSTOMPANEL_UNDOMOVE = 3;
        private const int CUSTOMPANEL_UNDOSIZE = 4;
        private const int CUSTOMPANEL_UNDOPROPERTYCHANGE = 5;
        private const int CUSTOMPANEL_UNDOLOCATION = 6;
        private const int CUSTOMPANEL_UNDOZORDER = 7;
        private const int CUSTOMPANEL_UNDODESIGNERCHANGE = 8;
        private const int CUSTOMPANEL_UNDOMORPH = 9;
        private const int CUSTOMPANEL_UNDOPROPERTIESCHANGE = 10;
        private const int CUSTOMPANEL_SVATTACH = 11;
        private const int CUSTOMPANEL_UNDOGROUP = 12;

        // toolbox item to insert on the next mouse click
        ToolboxItem _controlToInsertOnNextClick;
        private bool _isCCPDesignerVisible;
        EventHandler da;
        DesignSurfaceManager dsm;
        ServiceContainer serviceContainer;
        MenuCommandService menuService;
        NameCreationService nameService;
        DesignerSerializationService designerSerialService;
        TypeDescriptorFilterService tdf;

        /// <summary>
        /// Designer host that DuplicateCommand and PasteVisual ask for ISelectionService; Paste
        /// asks rootDS for the same service instead.
        /// </summary>
        IDesignerHost host;
        DesignSurface rootDS;                    // root design surface

        private SelectionInfo _selectionInfo;
        Control view;

        private readonly IEventAggregator _eventAggregator;

        private readonly IStateMachine _stateMachine;

        /// <summary>
        /// Set to true by Cut and Delete for the length of their work and set back to false at the
        /// end of each.
        /// </summary>
        public bool bProcessingDelete = false;
        private bool bProcessingUndo = false;
        private bool tempIsDirty;
        private IDisplayPanel _displayPanels;

        /// <summary>
        /// Both lookups run once per instance during construction; teltanexPropertyEditor ends up
        /// null when the object found is not an IPropertiesGrid, because of the as cast.
        /// </summary>
        private ISimpleApplication iSimpleApp = SimpleApplicationFinder.Instance.FindSimpleApplication(typeof(Application));
        private IPropertiesGrid teltanexPropertyEditor = SimpleApplicationFinder.Instance.FindSimpleApplication(typeof(IPropertiesGrid)) as IPropertiesGrid;

        private ControlsToolbox controlsToolbox;

        /// <summary>
        /// Mouse interceptor that AcceptControlForInsertion switches on so the next click on the
        /// surface can be handled as an insertion.
        /// </summary>
        EventInterceptor _mouseEvents;

        #region Protected members

        /// <summary>
        /// Reference to container control acting as TeltaNexPanel.
        /// </summary>
        protected internal CustomControlPanel form = null;

        #endregion

        /// <summary>
        /// Static, so the source control and its property list are shared by every
        /// ControlPanelForm; CopyVisual sets both and PasteVisual reads them, and both stay null
        /// until a copy finds a selected control.
        /// </summary>
        static TeltaNexControl _copyPasteProperties_Control = null;
        static List<CopyPropertiesInfo> _copyPasteProperties_Properties = null;

        bool _isFormClosing = false;
        /// <summary>
        /// flag to indicate whether or not the cleanup job that needs to run for when the view closes
        /// needs to be run.  The cleanup job should only be run once.
        /// </summary>
        bool _closeCleanupNeedsToBeCalled = true;

        bool _disposed = false;

        private string transactionDesc;
        private List<Control> transCtrls;
        private System.Collections.ArrayList transData;

        #endregion

        #region designer fields
        private ContextMenuStrip panelContextMenuStrip;
        private ContextMenuStrip controlsContextMenuStrip;
        private ToolStripMenuItem cutToolStripMenuItem;
        private ToolStripMenuItem copyToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private ToolStripMenuItem importFromClipboardControlToolStripMenuItem;
        private ToolStripMenuItem duplicateToolStripMenuItem;
        private ToolStripMenuItem duplicateSpecialToolStripMenuItem;
        private ToolStripMenuItem groupToolStripMenuItem;
        private ToolStripMenuItem ungroupToolStripMenuItem;
        private ToolStripMenuItem morphToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem readdressToolStripMenuItem;
        private ToolStripMenuItem editParametersToolStripMenuItem;
        private ToolStripMenuItem removeParametersToolStripMenuItem;
        private ToolStripMenuItem attachAlertInfoToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem collaborateToolStripMenuItem;
        private ToolStripMenuItem customScaleToolStripMenuItem;
        private ToolStripMenuItem makeLabelToolStripMenuItem;
        private ToolStripMenuItem regionVertexToolStripMenuItem;
        private ToolStripSeparator lastToolStripSeparator;
        private ToolStripMenuItem helpControlsToolStripMenuItem;
        private ToolStripMenuItem insertToolStripMenuItem;
        private ToolStripMenuItem pastePanelToolStripMenuItem;
        private ToolStripMenuItem pasteAsPanelToolStripMenuItem;
        private ToolStripMenuItem importFromClipboardAsPanelToolStripMenuItem;
        private ToolStripMenuItem helpPanelToolStripMenuItem;
        private ToolStripMenuItem copyVisualPropertoesToolStripMenuItem;
        private ToolStripMenuItem pasteVisualPropertiesStripMenuItem;
        private ToolStripMenuItem pasteControlToolStripMenuItem;
        private ToolStripMenuItem importFromClipboardAsControlToolStripMenuItem;
        private ToolStripMenuItem pasteAsControlToolStripMenuItem;
        private ToolStripSeparator verbsToolStripSeparator;
        private ToolStripMenuItem exportToClipboardToolStripMenuItem;
        private ToolStripMenuItem runPanelToolStripMenuItem;
        private ToolStripMenuItem insertControlsToolStripMenuItem;
        private ToolStripMenuItem layoutToolStripMenuItem;
        private ToolStripMenuItem alignmentToolStripMenuItem;
        private ToolStripMenuItem sizeToolStripMenuItem;
        private ToolStripMenuItem spacingToolStripMenuItem;
        private ToolStripMenuItem orderToolStripMenuItem;
        private ToolStripMenuItem alignToGridMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem alignLeftsMenuItem;
        private ToolStripMenuItem alignHorizontalCentersMenuItem;
        private ToolStripMenuItem alignRightsMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem alignTopsMenuItem;
        private ToolStripMenuItem alignVerticalCentersMenuItem;
        private ToolStripMenuItem alignBottomsMenuItem;
        private ToolStripMenuItem sizeToGridMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem makeSameWidthMenuItem;
        private ToolStripMenuItem makeSameHeightMenuItem;
        private ToolStripMenuItem makeSameSizeMenuItem;
        private ToolStripMenuItem makeHorizontalSpaceEqualMenuItem;
        private ToolStripMenuItem increaseHorizontalSpaceMenuItem;
        private ToolStripMenuItem decreaseHorizontalSpaceMenuItem;
        private ToolStripMenuItem removeHorizontalSpaceMenuItem;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem makeVerticalSpaceEqualMenuItem;
        private ToolStripMenuItem increaseVerticalSpaceMenuItem;
        private ToolStripMenuItem decreaseVerticalSpaceMenuItem;
        private ToolStripMenuItem removeVerticalSpaceMenuItem;
        private ToolStripMenuItem bringToFrontMenuItem;
        private ToolStripMenuItem sendToBackMenuItem;
        #endregion

        /// <summary>
        /// Displays the panel through the panel display service
        /// </summary>
        /// <param name="isConvertiblePanel">True if user form</param>
        public void Launch(Boolean isConvertiblePanel = false)
        {
            // Launch does nothing unless the panel container and the display service both exist.
            if (form != null && _displayPanels != null)
            {
                try
                {
                    _displayPanels.DisplayPanel(CustomForm.FormId, isConvertiblePanel);
                }
                catch (Exception ex)
                {
                    // Any exception from displaying the panel is reported to the tracker and
                    // swallowed, so the caller never sees it.
                    global::Foundation.ExceptionTracker.Send(ex);
                }
            }
        }

        public string Label
        {
            // Label is simply the window text of the form.
            get => Text;
            set => Text = value;
        }

        public bool IsCCPDesignerVisible
        {
            get => _isCCPDesignerVisible;
            set => _isCCPDesignerVisible = value;
        }

        public string CustomPanelNameWithUpdate
        {
            // Pass-through to the hosted panel; the same holds for PanelType below.
            get => CustomForm.PanelNameWithUpdate;
            set => CustomForm.PanelNameWithUpdate = value;
        }

        public CustomPanelTypes PanelType
        {
            get => CustomForm.PanelType;
            set => CustomForm.PanelType = value;
        }

        public void AcceptControlForInsertion(ToolboxItem type)
        {
            // The item is kept for the next click, and the interceptor is enabled so that click is
            // captured; both steps are needed before an insertion can happen.
            _controlToInsertOnNextClick = type;
            _mouseEvents.IsEnabled = true;
        }
        #region IClipboard commands
        /// <summary>
        /// Copy, delete and undo delete selected control(s)
        /// </summary>
        public void Cut()
        {
            // The flag is raised before the deletion undo is created and lowered only after the
            // selection is refreshed, so everything the cut triggers sees it as a delete.
            bProcessingDelete = true;
            // The deletion undo is built before the standard Cut removes the controls, while their
            // state can still be captured.
            CreateUndoOfControlDeletion();

            // Pre- and post-processing bracket the designer's Cut so the undo bookkeeping
            // surrounds the actual removal.
            PreUndoProcessing();
            menuService.GlobalInvoke(StandardCommands.Cut);
            PostUndoProcessing();

            UpdateSelectionInfo();

            bProcessingDelete = false;
        }

        public void Copy()
        {
            menuService.GlobalInvoke(StandardCommands.Copy);
        }

        public void Paste()
        {
            // Pasting is abandoned silently when no user resources are available.
            if (!UserObjectInterop.HaveAvailableUserResources())
                return;

            ISelectionService ss = (ISelectionService)rootDS.GetService(typeof(ISelectionService));
            var comps = ss.GetSelectedComponents();

            Boolean noError = true;
            // If any selected component is a tab control or selector panel, one message is shown,
            // the loop stops at the first match and nothing is pasted.
            foreach (var o in comps)
            {
                if (o is TeltaNexTabControl2 || o is TeltaNexSelectorPanel)
                {
                    new Dialog<Answer>(DialogType.MessageBox, TeltaNexStrings.APP_NAME, "Can not add container to itself.", Answer.OK);
                    noError = false;
                    break;
                }
            }
            if (noError)
            {
                menuService.GlobalInvoke(StandardCommands.Paste);
            }
        }

        public void GroupCommand()
        {
            // A null selection list means there is nothing to group, so the command returns
            // without changes.
            List<Control> toGroup = GetCtrlListFromSelection();
            if (toGroup == null) return;

            // owners = each group of controls to make a new group
            // newGroup = the new group of all controls from the new 
            var owners = GroupOwner.GetGroupOwnersForSet(toGroup.Cast<IGroupable>());
            // The selected controls' existing owners are merged into one new group; the grouping
            // is already in effect when the undo is recorded.
            var newGroup = GroupOwner.MakeNewGroup(owners);

            // undo all changes by removing groups from the owner
            var undoCommand = new UndoGroup(newGroup);

            // Added to the Caretaker rather than executed, because the group change has already
            // been applied above.
            Caretaker.Instance.Add(undoCommand);
        }

        public void UngroupCommand()
        {
            List<Control> toUngroup = GetCtrlListFromSelection();
            if (toUngroup == null) return;

            // Each owner's Ungroup returns the groupables it stripped, and these are collected
            // across all owners.
            var owners = GroupOwner.GetGroupOwnersForSet(toUngroup.Cast<IGroupable>());
            var groupOwnerForDeleting = new List<IGroupable>();

            foreach (var o in owners)
            {
                groupOwnerForDeleting.AddRange(o.Ungroup());
            }

            // undoGroup.Undo restores groups to their IGroupables.
            // The IGroupables had groups removed from them.
            {
                // A single UndoGroup covers every owner that was ungrouped, so one undo restores
                // all of them.
                var undoGroup = new UndoGroup(groupOwnerForDeleting);
                Caretaker.Instance.Add(undoGroup);
            }
        }
        #endregion

        #region IDelete commands

        public void Delete()
        {
            // Need this to prevent the MoveUndo from recording a change when deleting a control that was selected.
            bProcessingDelete = true;
            // The removal is done by executing the undo object itself; when no undo object is
            // produced, nothing is deleted and PanelChanged stays as it was.
            UndoDeleteControl undoable = CreateUndoOfControlDeletion();
            if (undoable != null)
            {
                undoable.Execute();
                UpdateSelectionInfo();
                CustomForm.PanelChanged = true;
            }

            bProcessingDelete = false;
        }

        bool IDelete.CanDelete
        {
            // Explicit interface member that delegates to the class's CanDelete method.
            get { return CanDelete(); }
        }

        #endregion IDelete commands

        #region IEdit commands

        /// <summary>
        /// Select all controls on current panel
        /// </summary>
        public void SelectAll()
        {
            // After the designer's select-all, FilterSelection trims the selection to what this
            // panel allows.
            menuService.GlobalInvoke(StandardCommands.SelectAll);
            FilterSelection();
        }

        bool IEdit.CanSelectAll
        {
            get
            {
                // Select-all is offered only when the panel exists and holds at least one child
                // control.
                return CustomForm != null &&
                       CustomForm.Controls != null &&
                       CustomForm.Controls.Count > 0;
            }
        }

        #endregion IEdit commands

        #region IDuplicate commands

        /// <summary>
        /// Duplicate control with one direct per command or with skip frame
        /// </summary>
        public void DuplicateCommand()
        {
            List<Control> ctrlList = GetCtrlListFromSelection();
            // Duplication is refused when nothing is selected or when the panel itself is part of
            // the selection.
            if (ctrlList == null || ctrlList.Contains(form))
            {
                new Dialog<Answer>(DialogType.MessageBox, TeltaNexStrings.APP_NAME, "Must have a control selected to use this feature", Answer.OK);
                return;
            }
            int minX, maxX, minY, maxY;
            // The bounds are in the parent's coordinates, and the result spans all selected
            // controls together.
            CalculateControlsBoundingBox(ctrlList, out minX, out maxX, out minY, out maxY);

            var dlg = new CopyRepeatForm();
            dlg.NumberCopies = 1;
            dlg.XGridSize = gridSize.Width;
            dlg.YGridSize = gridSize.Height;
            // The horizontal step is the box width plus one grid cell; for example, controls
            // spanning X 40 to 120 with an 8-pixel grid give 120 - 40 + 8 = 88.
            dlg.XDirection = maxX - minX + gridSize.Width;
            //order the controls by X location
            List<Control> ordered = ctrlList.OrderBy(ctrl => ctrl.Location.X).ToList();
            //duplicate the ordered controls
            List<Control> dupCtrls = DuplicateControls(dlg, ordered);
            //get the group structure for the incoming controls.
            IEnumerable<IGroupable> groupsToBeDuplicated = DuplicateGroupStructureForControls(ctrlList);
            //breadth first, starting with each owner, setting the Control of the non-group controls to their corresponding dupCtrl
            InsertCopiedControlsIntoCopiedGroupStructure(dupCtrls, groupsToBeDuplicated);

            foreach (IGroupable groupOwnerBeingInserted in groupsToBeDuplicated)
            {
                // The copied grouping trees get fresh GUIDs so they do not share identity with the
                // groups they were copied from.
                GroupOwner.GenerateNewGuidsForGroupingTree(groupOwnerBeingInserted);
            }

            // SetSelectedComponents takes a collection, so the duplicates are gathered into an
            // object array first.
            var replicated = new object[dupCtrls.Count];
            for (int i = 0; i < dupCtrls.Count; ++i)
            {
                replicated[i] = dupCtrls[i];
            }
            ISelectionService ss;
            ss = (ISelectionService)host.GetService(typeof(ISelectionService));
            ss.GetSelectedComponents();
            // Replace makes the new copies the only selected components, so later commands act on
            // them.
            ss.SetSelectedComponents(replicated, SelectionTypes.Replace);
        }

        /// <summary>
        /// Duplicates controls by values specified in a form (CopyRepeatForm)
        /// </summary>
        public void DuplicateSpecialCommand()
        {
            List<Control> ctrlList = GetCtrlListFromSelection();
            // Only a null selection is rejected here; the dialog then decides the copy count and
            // spacing.
            if (ctrlList == null)
            {
                new Dialog<Answer>(DialogType.MessageBox, TeltaNexStrings.APP_NAME, "Must have a control selected to use this feature", Answer.OK);
                return;
            }

            // Unlike DuplicateCommand, the controls are copied in selection order, and no group
            // structure or selection change follows.
            CopyRepeatForm dlg = CreateDuplicateSpecialForm(ctrlList);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                DuplicateControls(dlg, ctrlList);
            }
        }

        /// <summary>
        /// Locates empty space on CustomPanel
        /// </summary>
        /// <param name="currentLocation">Selected Control's current x,y location</param>
        /// <param name="newCtrl">Selected Control  who is being duplicated</param>
        /// <returns>point (x,y) indicates location of the new duplicated control that doesn't intersect another control</returns>
        Point LocateFreeSpacePoint(Point currentLocation, Control newCtrl)
        {
            List<Control> controls = new List<Control>();
            // newCtrl must already have a parent, because its siblings are the controls that have
            // to be avoided.
            foreach (Control parentCtrl in newCtrl.Parent.Controls)
            {
                controls.Add(parentCtrl);
            }

            var parentControlsWithoutSelf = controls.Except(new List<Control> { newCtrl });

            // For example, with a 10-pixel grid, a 30x20 control at (0,0) and a sibling covering X
            // 0 to 40, the search moves through 10, 20 and 30 and stops at 40. IntersectsWith
            // treats touching edges as apart, so 40 is free. The extra cell below then returns 50.
            Point retVal = RecursivelyFindEmptyLocation(currentLocation, newCtrl, parentControlsWithoutSelf);

            // One extra grid cell is added after the free spot is found, leaving a gap beside the
            // blocking control.
            retVal.X += gridSize.Width;
            return retVal;
        }

        Point RecursivelyFindEmptyLocation(Point currentLocation, Control newCtrl, IEnumerable<Control> parentControlsWithoutSelf)
        {
            // After each shift, the scan starts over against all siblings, because moving right
            // can create a new overlap with a control already checked.
            foreach (Control cntrl in parentControlsWithoutSelf)
            {
                if ((cntrl.Bounds.IntersectsWith(new Rectangle(currentLocation, newCtrl.Size))))
                {
                    // Only X advances, one grid width per step, and Y never changes;
                    // gridSize.Width must be positive for the search to move on.
                    currentLocation.X = currentLocation.X + gridSize.Width;
                    return RecursivelyFindEmptyLocation(currentLocation, newCtrl, parentControlsWithoutSelf);
                }
            }
            return currentLocation;
        }

        /// <summary>
        ///  Calculates x, x2, y, y2  that define the 
        ///  bounding box of the controls in ctrlList
        /// </summary>
        /// <param name="ctrlList">List of controls that will be copied</param>
        /// <returns>corners of rectangle that define collection of ctrls</returns>
        void CalculateControlsBoundingBox(List<Control> ctrlList, out int xMin, out int xMax, out int yMin, out int yMax)
        {
            // An empty list makes Min throw, so callers must pass at least one control.
            xMin = ctrlList.Min(x => x.Bounds.Left);
            yMin = ctrlList.Min(x => x.Bounds.Top);

            xMax = ctrlList.Max(x => x.Bounds.Right);
            yMax = ctrlList.Max(x => x.Bounds.Bottom);
        }
        #endregion IDuplicate commands

        #region IClipboardVisual commands

        // <summary>
        // copies visual attributes of selected control
        // </summary>
        public void CopyVisual()
        {
            // Only one selected TeltaNex control is used as the source; when there is none, the
            // stored source and properties are left unchanged.
            TeltaNexControl ctrl = GetSelectedTeltaNexControl();
            if (ctrl != null)
            {
                _copyPasteProperties_Control = ctrl;
                _copyPasteProperties_Properties = _copyPasteProperties_Control.FindPastyProperties();

                // The clipboard notification is published only when at least one property is
                // marked selected, but the stored values are replaced either way.
                if (_copyPasteProperties_Properties.Any(x => x.IsSelected))
                {
                    var message = new NotifyClipboardMessages();
                    _eventAggregator.Publish(message);
                }
            }
        }

        public void PasteVisual()
        {
            ISelectionService ss = (ISelectionService)host.GetService(typeof(ISelectionService));
            // Every selected TeltaNex control receives the stored properties, and other selected
            // components are skipped.
            foreach (object o in ss.GetSelectedComponents())
            {
                TeltaNexControl ctrl = o as TeltaNexControl;
                if (ctrl != null)
                {
                    ctrl.PasteProperties(_copyPasteProperties_Properties, _copyPasteProperties_Control);
                }
            }
        }
        #endregion IClipboardVisual commands

        #region IOrder commands
        /// <summary>
        /// lowers control down in stack
        /// </summary>
        public void SendToBackCommand()
        {
            // The z-order undo is set up before the designer reorders the controls, so the
            // previous order is captured.
            SetupZOrderUndo();
            menuService.GlobalInvoke(StandardCommands.SendToBack);
        }

        /// <summary>
        /// raises control to top of stack
        /// </summary>
        public void BringToFrontCommand()
        {
            SetupZOrderUndo();
            menuService.GlobalInvoke(StandardCommands.BringToFront);
        }
        #endregion

        #region IEditParameters commands
        public void EditParametersCommand()
        {
            List<System.Windows.Forms.Control> ctrls = null;
            ctrls = GetCtrlListFromSelection();
            // Parameter editing needs exactly one selected control; zero or several selected
            // controls show the same message.
            if (ctrls == null || ctrls.Count != 1)
            {
                new Dialog<Answer>(DialogType.MessageBox, TeltaNexStrings.APP_NAME, "Must have a control selected to use this feature", Answer.OK);
                return;
            }

            TeltaNexSVControl svCtrl = ctrls[0] as TeltaNexSVControl;
            // Only state-variable controls are handled; any other control type leaves the method
            // with no action.
            if (svCtrl != null)
            {
                // graphs
                if (svCtrl is TeltaNexDynProcessorGraph)
                {
                    // The type checks run in order and the first match wins; each editor returns
                    // true when something changed, and only then is the property grid refreshed.
                    if (DynProcessorGraphEditor.DisplayDynamicGraphWizard((TeltaNexDynProcessorGraph)svCtrl))
                    {
                        UpdatePropertyGrid();
                    }
                    return;
                }
                if (svCtrl is TeltaNexMVSlider)
                {
                    if (SVEleEditor.DisplayMVSEditorWithUndo((TeltaNexMVSlider)svCtrl))
                    {
                        UpdatePropertyGrid();
                    }
                    return;
                }
                if (svCtrl is TeltaNexEQGraph)
                {
                    if (EQGraphEditor.EditGraph(svCtrl))
                    {
                        UpdatePropertyGrid();
                    }
                    return;
                }
                if (svCtrl is TeltaNexRotaryEncoder)
                {
                    if (RotaryEncoderEditor.DisplayRotaryEditorWithUndo((TeltaNexRotaryEncoder)svCtrl))
                    {
                        UpdatePropertyGrid();
                    }
                    return;
                }
                // A preset trigger's parameters are those of its rule: the trigger wizard edits a
                // copy, which the trigger takes when the wizard finishes. The rule takes the place
                // of the trigger's former rule in the rule engine; the engine's other rules are the
                // names the wizard does not give it again.
                var trigger = svCtrl as IPresetTriggerLogicSupport;
                if (trigger != null)
                {
                    var ruleEngine = ServiceLocator.Instance.GetService<IRuleEngine>();
                    // With no rule engine service, the list starts empty. When the trigger has no
                    // rule yet, every engine rule is kept. For example, with rules A, B and C and
                    // a trigger whose rule is B, the list holds A and C.
                    List<LogicStatement> otherRules = ruleEngine == null ? new List<LogicStatement>()
                        : ruleEngine.RuleStatements.Where(rule => trigger.Statement == null || rule.Name != trigger.Statement.Name).ToList();
                    // The first argument tells the wizard whether it is editing an existing rule
                    // or creating one.
                    using (var wizard = new TeltaNexPresetTriggerForm(trigger.Statement != null, otherRules))
                    {
                        wizard.StateVariableItems = svCtrl.StateVariableItems;
                        wizard.Statement = trigger.Statement ?? new LogicStatement { StateVariableItems = null };
                        if (wizard.ShowDialog(this) == DialogResult.OK)
                        {
                            trigger.Statement = wizard.Statement;
                            // Continuing the example, the list written back is A, C and the edited
                            // B. It is written only when a venue file service exists, but the
                            // storage is marked dirty either way.
                            otherRules.Add(wizard.Statement);
                            var venueFile = ServiceLocator.Instance.GetService<IVenueFile>();
                            if (venueFile != null)
                                venueFile.FileIO.RuleEngineSetRuleStatements(otherRules);
                            UpdatePropertyGrid();
                            TeltaNexStorage.IsDirty = true;
                        }
                    }
                    return;
                }
                // Selector buttons and complex controls get no parameter editing here; the method
                // returns without changes.
                if (svCtrl is TeltaNexSelectorButton)
                {
                    return;
                }

                if (svCtrl is TeltaNexComplexSVControl)
                {
                    return;
                }

                // The general path opens the address editor dialog on the control's current items.
                var stateVariableItemCopy = svCtrl.StateVariableItems;
                ParameterAddressEditorViewModel myVM = new ParameterAddressEditorViewModel(stateVariableItemCopy, svCtrl);
                ServiceLocator.Instance.GetService<IWindowGovernor>().ShowDialog(myVM, settings: ParameterAddressEditorViewModel.DialogOptions());
                if (!myVM.WasCancelled)
                {
                    // The old items are captured before assignment so the undo action receives
                    // both the previous value and the new one.
                    var oldStateVariableItem = svCtrl.StateVariableItems;
                    svCtrl.StateVariableItems = myVM.Result;
                    UpdatePropertyGrid();
                    // The control's container must be a designer host that supplies IUndoControl,
                    // because the undo service is fetched through it.
                    IDesignerHost dh = (IDesignerHost)svCtrl.Container;
                    var undoable = (IUndoControl)dh.GetService(typeof(IUndoControl));
                    undoable.CreatePropertyChangedAction(svCtrl, "State Variable Items", oldStateVariableItem, svCtrl.StateVariableItems);
                    TeltaNexStorage.IsDirty = true;
                }
            }
        }
        #endregion
    }
}
