/*
 * Works out what the current designer selection contains and defines the undoable commands that
 * record and replay edits to a control panel form. SelectionInfo.Update scans the selected
 * components once and sets flags for panels, controls, state-variable attachment, copy/paste and
 * delete limits, graph collaboration and linkability. Each command stores a form id and control
 * site names rather than control references. On Execute or Unexecute it finds the form with
 * LookupControlPanelForm and the control with FindControl by name. Most commands wrap their change
 * in OnComponentChanging/OnComponentChanged on the component change service so the designer
 * records it. UndoComplex bundles per-control move and size commands, running them forward in
 * order and backward in reverse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Components.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Controls.SystemControlFunctions;
using TELTANEX.VALRIBEX.Graphs;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Utilities;
using EventLog;

namespace TELTANEX.VALRIBEX.Components
{
    /// <summary>
    /// 
    /// The purpose behind ControlPanelForm is that it is a form that allows user modification
    /// It provides:
    ///     Copy and Paste 
    ///     EditParameters
    ///        
    /// </summary>
    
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
                                            IMustDieFirst,
                                            ICanCloseDuringActivation,
                                            IServiceContainer,
                                            ISupportMenu,
                                            ISupportLayout<Point>,
                                            IUndoControl,
                                            IHandle<SelectionEvent>,
                                            IHavePanelPresets
    {
        /// <summary>
        /// Provides information about control panel item selections
        /// </summary>
        private partial class SelectionInfo
        {
            /// <summary>
            /// Updates the various flags in the SelectionInfo instance to clean up any old information prior to a new
            /// selection.
            /// </summary>
            public void Update()
            {
                //Start with everything being false, and work toward "really, truely" until evidence is found otherwise
                _hasCCPanel = false;
                // Every flag is reset before the scan, so nothing carries over from the previous
                // selection; each flag is only ever switched on (or off) by evidence found in the
                // loop below.
                _hasControl = false;
                _hasSVControl = false;
                _hasAttachedControl = false;
                _hasNonCopyPasteControl = false;
                _hasGraphCollaboration = false;
                _hasContainer = false;
                // The advanced-preset flag starts true and only a selected TeltaNexSelectorButton
                // that is an IHProSVControl clears it.
                _hasAPS = true;
                _hasLinkableSelection = false;
                // Deletable starts true and is cleared by tab pages, selector buttons and EQ
                // curves.
                _deletableControl = true;

                // These locals are combined after the loop into the graph-collaboration flag,
                // because the rule depends on the whole selection rather than on any one control.
                var graphTypesFound = false;
                var optionalGraphTypesFound = false;
                var graphCollaboration = false;

                //Recover the selection service from the _rootDS we've sunk our claws into and reload the count
                var selectionService = (ISelectionService)_rootDS.GetService(typeof(ISelectionService));
                // The count is cached here; DetermineSelectionLinkability later compares the
                // number of typed controls against SelectionCount.
                _selectionCount = selectionService.SelectionCount;

                // Each selected component is tested once; a component can set several flags, such
                // as control, attached and container.
                foreach (var selectedControl in selectionService.GetSelectedComponents())
                {
                    //CCPanel
                    if (selectedControl is CustomControlPanel)
                    {
                        // Because the control branch is an else-if, a component that matches
                        // CustomControlPanel is never examined by the control checks below.
                        _hasCCPanel = true;
                    }
                    //Kind of Control
                    else if (selectedControl is Control)
                    {
                        _hasControl = true;
                        // Complex SV controls are checked first; other IHProSVControl hosts are
                        // handled in the else branch.
                        var complexSv = selectedControl as TeltaNexComplexSVControl;
                        if (complexSv != null)
                        {
                            // The SV flag is assigned, not OR-ed, so its final value reflects the
                            // last SV-capable control seen in the loop; a function state variable
                            // as primary SV makes it false.
                            _hasSVControl = !(((TeltaNexSVControl)complexSv).GetPrimarySV() is IFunctionStateVariable);
                            var sviList = complexSv.GetSVIList();
                            // A complex control counts as attached when its SVI list has at least
                            // one entry; a null or empty list leaves the flag alone.
                            if (sviList != null && sviList.Count != 0)
                                _hasAttachedControl = true;
                        }
                        else
                        {
                            //Alternatively, this could be any kind of SVControl-hosting type
                            var teltaNexSvControl = selectedControl as IHProSVControl;
                            if (teltaNexSvControl != null)
                            {
                                // For plain SV hosts, attachment means a non-null primary SV.
                                _hasSVControl = !(teltaNexSvControl.GetPrimarySV() is IFunctionStateVariable);
                                if (teltaNexSvControl.GetPrimarySV() != null)
                                    _hasAttachedControl = true;

                                //This is an exceptional case where we block adv preset selectors
                                if (selectedControl is TeltaNexSelectorButton)
                                    _hasAPS = false;
                            }
                        }

                        //Does this functional control support function execution behaviors?
                        var functionSupport = selectedControl as ISystemFunctionSupport;
                        if (functionSupport != null && functionSupport.SystemFunctions != null && functionSupport.SystemFunctions.Count > 0)
                        {
                            // System functions also count as an attachment, so a control with no
                            // SV but at least one system function still sets the attached flag.
                            _hasAttachedControl = true;
                        }

                        // Tab pages, selector buttons and EQ curves block both copy/paste and
                        // delete; a PhoneEditorTextBox blocks copy/paste but stays deletable.
                        if (selectedControl is TeltaNexTabPage2)
                        {
                            _hasNonCopyPasteControl = true;
                            _deletableControl = false;
                        }
                        else if (selectedControl is TeltaNexSelectorButton)
                        {
                            _hasNonCopyPasteControl = true;
                            _deletableControl = false;
                        }
                        else if (selectedControl is TeltaNexEQCurve)
                        {
                            _hasNonCopyPasteControl = true;
                            _deletableControl = false;
                        }
                        else if (selectedControl is PhoneEditorTextBox)
                        {
                            _hasNonCopyPasteControl = true;
                        }

                        //Does the selection contain controls that can be collaborated upon?
                        if (selectedControl is TeltaNexEQGraph)
                            graphTypesFound = true;
                        else if (selectedControl is TeltaNexDynProcessorGraph)
                            optionalGraphTypesFound = true;
                        else if (selectedControl is TeltaNexWidgetPanel)
                            graphCollaboration = true;
                        else if (selectedControl is TeltaNexSelectorPanel)
                            graphCollaboration = true;
                    }//Kind of control

                    //Does it look like a container?
                    if (ControlPanels.NestedControlTranslator.CanBeParent(selectedControl))
                        _hasContainer = true;
                }//Foreach selected component

                //Remove flag indicating that the selection includes both controls and CCP
                if (_hasCCPanel && _hasControl)
                {
                    // When panels and controls are selected together, only the panel flag
                    // survives, so the selection is treated as a panel selection.
                    _hasControl = false;
                }
                // Collaboration needs exactly one of the two graph kinds plus a widget or selector
                // panel. Example: EQ graph and widget panel gives true; EQ graph, dynamics graph
                // and widget panel gives false because the XOR is false; a widget panel alone
                // gives false.
                _hasGraphCollaboration = !(graphTypesFound ^ optionalGraphTypesFound)
                    ? false
                    : graphCollaboration;

                // Linkability is computed last, after the count has been refreshed above.
                _hasLinkableSelection = DetermineSelectionLinkability(selectionService);
            }

            /// <summary>
            /// Determines whether the current selection contains a check of controls the state variables which are
            /// of identical max/min so that a single state variable can be linked across the entire selection. Selections
            /// including things that aren't TeltaNexSVControls are excluded, as well as (obviously) te empty selection.
            /// </summary>
            /// <param name="ss">Selection service containing the current selection</param>
            /// <returns>True if the selection is linkable as described above, false otherwise (or in the case of an empty or non-conforming (non-TeltaNexSVControls) selection</returns>
            private bool DetermineSelectionLinkability(ISelectionService ss)
            {
                // OfType is lazy, so each Count() call re-enumerates the selection.
                var controls = ss.GetSelectedComponents().OfType<TeltaNexSVControl>();
                // Every selected component must be a TeltaNexSVControl, so the typed count has to
                // match the full selection count. Mixing in a panel or a plain control makes the
                // selection unlinkable.
                if (controls.Count() == 0 || controls.Count() < SelectionCount)
                    return false;

                // Every state variable from every selected control is collected into one flat
                // list, so a control with several items contributes several entries.
                var items = new List<StateVariable>();
                foreach (var control in controls)
                {
                    //No state variable for this control;
                    if (control.StateVariableItems.Count() == 0)
                        return false;
                    // Null SVs may enter the list here; the All check below rejects them.
                    items.AddRange(control.StateVariableItems.Select(svi => svi.SV));
                    
                }
                if (items.Count() == 0) return false;

                // The first collected SV sets the reference range that every other SV must match.
                var baseSV = items.ElementAt(0);
                // Example: two controls whose SVs both span -10 to 10 give true; if one spans 0 to
                // 1 instead, the max/min comparison fails and the result is false.
                return items.All(sv => sv != null && sv.ParameterMax == baseSV.ParameterMax && sv.ParameterMin == baseSV.ParameterMin);
            }
        }


        // Combines per-control move and size undo entries into one command so a mixed
        // drag-and-resize is undone or redone as a single step.
        internal class UndoComplex : ICommand
        {
            List<ICommand> undoItems;

            /// <summary>
            /// ctrls and data are parallel by index and data must hold at least ctrls.Count
            /// entries; data[i] decides whether control i gets a move or a size command, and
            /// entries of any other type are skipped.
            /// </summary>
            public UndoComplex(ControlPanelForm form, List<Control> ctrls, ArrayList data)
            {
                undoItems = new List<ICommand>();

                for (int i = 0; i < ctrls.Count; i++)
                {
                    if (data[i] is UndoMove.MoveData)
                    {
                        List<Control> tmpC = new List<Control>();
                        tmpC.Add(ctrls[i]);
                        ArrayList tmpA = new ArrayList();
                        tmpA.Add((UndoMove.MoveData)data[i]);
                        // Each control gets its own one-element UndoMove; that constructor also
                        // records the control's parent history on the form.
                        UndoMove itm = new UndoMove(form, tmpC, tmpA);
                        undoItems.Add(itm);
                    }

                    else if (data[i] is UndoSize.SizeData)
                    {
                        List<Control> tmpC = new List<Control>();
                        tmpC.Add(ctrls[i]);
                        ArrayList tmpA = new ArrayList();
                        tmpA.Add((UndoSize.SizeData)data[i]);
                        UndoSize itm = new UndoSize(form, tmpC, tmpA);
                        undoItems.Add(itm);
                    }
                }
            }

            /// <summary>
            /// Children run in insertion order; their return values are ignored and the bundle
            /// always reports true.
            /// </summary>
            public bool Execute()
            {
                foreach (ICommand cmd in undoItems)
                {
                    cmd.Execute();
                }
                return true;
            }

            public bool Unexecute()
            {
                // Undo walks backwards so later changes are reversed before earlier ones, matching
                // the order they were applied.
                for (int i = undoItems.Count - 1; i >= 0; i--)
                {
                    undoItems[i].Unexecute();
                }
                return true;
            }
        }

        // A toggling command: it holds either an existing group or the list of children, and each
        // Execute switches to the other state.
        internal class UndoGroup : ICommand
        {
            IGroupable _parentGroup;
            List<IGroupable> _children;

            /// <summary>
            /// Built from an existing group, so the first Execute ungroups it.
            /// </summary>
            public UndoGroup(IGroupable parentGroup)
            {
                _parentGroup = parentGroup;
            }

            /// <summary>
            /// Built from loose children, so the first Execute groups them.
            /// </summary>
            public UndoGroup(List<IGroupable> children)
            {
                _parentGroup = null;
                _children = children;
            }

            #region ICommand Members

            public bool Execute()
            {
                // With a group held, Ungroup returns the children and the group is dropped;
                // otherwise GroupOwner.MakeNewGroup builds a new group from the stored children
                // and keeps it for the next toggle.
                if (_parentGroup != null)
                {
                    _children = _parentGroup.Ungroup();
                    _parentGroup = null;
                }
                else
                {
                    _parentGroup = GroupOwner.MakeNewGroup(_children);
                }
                return true;
            }

            public bool Unexecute()
            {
                // Undo is the same toggle as redo. Sequence: Execute ungroups, Unexecute regroups
                // into a new group, Execute ungroups that group again.
                return Execute();
            }

            #endregion
        }

        internal class UndoMove : ICommand
        {
            /// <summary>
            /// The five arrays are parallel by index, one slot per moved control.
            /// </summary>
            string[] names;
            Point[] oldLocations;
            Point[] newLocations;
            string[] oldParentNames;
            string[] newParentNames;
            FormId formId;

            public UndoMove(ControlPanelForm form, List<Control> ctrls, ArrayList data)
            {
                // Only the form id is kept, so the command can find the form again through
                // LookupControlPanelForm at undo time.
                formId = form.form.FormId;

                oldParentNames = new string[ctrls.Count];
                newParentNames = new string[ctrls.Count];
                oldLocations = new Point[ctrls.Count];
                newLocations = new Point[ctrls.Count];
                names = new string[ctrls.Count];

                for (int i = 0; i < ctrls.Count; i++)
                {
                    MoveData tmp = (MoveData)data[i];
                    oldLocations[i] = tmp.oldLoc;
                    newLocations[i] = tmp.newLoc;

                    // The new parent is read from the control's current Parent, so the command
                    // must be built after the move has been applied; the old parent comes from
                    // MoveData. Controls and both parents must be sited, because their site names
                    // are what is stored.
                    newParentNames[i] = ctrls[i].Parent.Site.Name;
                    oldParentNames[i] = tmp.oldParent.Site.Name;
                    names[i] = ctrls[i].Site.Name;
                    // Recording the parent history happens at construction, once per control, not
                    // at execute time.
                    form.UpdateControlParentHistory(ctrls[i]);
                }
            }

            public bool Unexecute()
            {
                // Each control is found again by site name, and its Location descriptor is used to
                // bracket the change with changing/changed notifications so the designer sees the
                // move.
                ControlPanelForm form = LookupControlPanelForm(formId);

                for (int i = 0; i < names.Length; i++)
                {
                    Control ctrl = FindControl(form, names[i]);
                    Type type = ctrl.GetType();
                    PropertyDescriptorCollection props = TypeDescriptor.GetProperties(type);
                    PropertyDescriptor prop = props.Find("Location", false);
                    IComponentChangeService compServ = form.ComponentChangeService;
                    compServ.OnComponentChanging(ctrl, prop);

                    Control oldParent = FindControl(form, oldParentNames[i]);
                    Control newParent = FindControl(form, newParentNames[i]);

                    // Parents are compared after both are looked up by name; reparenting happens
                    // only when the move crossed containers and comes before setting Location,
                    // because Location is relative to the parent.
                    if (oldParent != newParent)
                    {
                        ctrl.Parent = oldParent;
                    }

                    ctrl.Location = oldLocations[i];
                    compServ.OnComponentChanged(ctrl, prop, oldLocations[i], newLocations[i]);
                }
                return true;
            }

            public bool Execute()
            {
                // Redo mirrors Unexecute, moving each control to its new parent when the parents
                // differ and then to its new location.
                ControlPanelForm form = LookupControlPanelForm(formId);
                for (int i = 0; i < names.Length; i++)
                {
                    Control ctrl = FindControl(form, names[i]);
                    Type type = ctrl.GetType();
                    PropertyDescriptorCollection props = TypeDescriptor.GetProperties(type);
                    PropertyDescriptor prop = props.Find("Location", false);
                    IComponentChangeService compServ = form.ComponentChangeService;
                    compServ.OnComponentChanging(ctrl, prop);

                    Control oldParent = FindControl(form, oldParentNames[i]);
                    Control newParent = FindControl(form, newParentNames[i]);

                    if (oldParent != newParent)
                    {
                        ctrl.Parent = newParent;
                    }

                    ctrl.Location = newLocations[i];
                    compServ.OnComponentChanged(ctrl, prop, newLocations[i], oldLocations[i]);
                }
                return true;
            }

            /// <summary>
            /// Snapshot of one control's move as handed to UndoMove or UndoComplex; the old parent
            /// is a live Control that UndoMove turns into a site name.
            /// </summary>
            public class MoveData
            {
                public Point oldLoc;
                public Point newLoc;
                public Control oldParent;

                public MoveData(Point oldLoc, Point newLoc, Control oldParent)
                {
                    this.oldLoc = oldLoc;
                    this.newLoc = newLoc;
                    this.oldParent = oldParent;
                }
            }
        }

        internal class UndoSVAttach : ICommand
        {
            /// <summary>
            /// Like the other commands, the control is stored by site name and the form by id, so
            /// the command can find them after the undo stack outlives the live references.
            /// </summary>
            string _ctrlName;
            StateVariableItem[] _oldValue;
            StateVariableItem[] _newValue;

            FormId _formId;

            public UndoSVAttach(ControlPanelForm form, IHProSVControl control, StateVariableItem[] oldValue, StateVariableItem[] newValue)
            {

                _formId = form.form.FormId;
                // The control must also be a Control with a Site, since its site name is the
                // lookup key.
                _ctrlName = (control as Control).Site.Name;
                _oldValue = oldValue;
                _newValue = newValue;
            }

            /// <summary>
            /// Restores the old attachment set: the control is detached, the stored old array is
            /// attached, and the selection information is refreshed because it depends on what is
            /// attached.
            /// </summary>
            public bool Unexecute()
            {
                ControlPanelForm form = LookupControlPanelForm(_formId);
                IHProSVControl ctrl = FindControl(form, _ctrlName) as IHProSVControl;
                //we do not want to do this Undo/Redo for either the Freq/Gain or DP graphs, 
                ///we do not know how to undo the attached svs and again do not want to try to make it work 
                ///because we are going to get rid of this type of multiple selection attachment strategy.            
                if (!(ctrl is TeltaNexDynProcessorGraph || ctrl is TeltaNexEQGraph))
                {
                    ctrl.Detach();
                    ctrl.Attach(_oldValue);
                    form.UpdateSelectionInfo();
                }
                else
                {
                    new Dialog<Answer>(DialogType.OutsideChance, "Undo Not Available", "Undo is not available for Frequency/Gain or Dynamic Processing graphs", Answer.Ok);
                }
                form.PropertyEditor.RefreshGrid();
                return true;
            }

            /// <summary>
            /// Redo mirrors Unexecute, reattaching the new array after Detach, with the same graph
            /// exclusion and dialog.
            /// </summary>
            public bool Execute()
            {
                ControlPanelForm form = LookupControlPanelForm(_formId);
                IHProSVControl ctrl = FindControl(form, _ctrlName) as IHProSVControl;
                //we do not want to do this Undo/Redo for either the Freq/Gain or DP graphs, 
                ///we do not know how to undo the attached svs and again do not want to try to make it work 
                ///because we are going to get rid of this type of multiple selection attachment strategy.            
                if (!(ctrl is TeltaNexDynProcessorGraph || ctrl is TeltaNexEQGraph))
                {
                    ctrl.Detach();
                    ctrl.Attach(_newValue);
                    form.UpdateSelectionInfo();
                }
                else
                {
                    new Dialog<Answer>(DialogType.OutsideChance, "Redo Not Available", "Redo is not available for Frequency/Gain or Dynamic Processing graphs", Answer.Ok);
                }
                form.PropertyEditor.RefreshGrid();
                return true;
            }
        }

        internal class UndoSystemFunctions : ICommand
        {
            //Control name is used instead of Control because Controls do not have an 
            //IEquatable interface, which is necessary to find it in the FormK
            string ctrlName;
            /// <summary>
            /// These hold copies made at construction; a null list passed in stays null and is
            /// assigned back as null.
            /// </summary>
            List<SystemFunction> oldFuns;
            List<SystemFunction> newFuns;

            FormId formId;

            public UndoSystemFunctions(ControlPanelForm form, ISystemFunctionSupport ctrl, List<SystemFunction> oldFuns, List<SystemFunction> newFuns)
            {
                formId = form.form.FormId;

                var c = ctrl as Control;
                ctrlName = c.Site.Name;

                //Make a copy of the lists because we may modify the control directly in the interim
                //Make sure not to assume anything about the type of the lists (other than that
                //they're some List<SystemFunction>)
                if (oldFuns != null)
                {
                    // Elements are copied one by one into a fresh list sized to the source count,
                    // so later edits to the caller's list do not change what undo restores.
                    this.oldFuns = new List<SystemFunction>(oldFuns.Count);
                    foreach (var sf in oldFuns) this.oldFuns.Add(sf);
                }
                if (newFuns != null)
                {
                    this.newFuns = new List<SystemFunction>(newFuns.Count);
                    foreach (var sf in newFuns) this.newFuns.Add(sf);
                }
            }

            /// <summary>
            /// Implemented explicitly, so these methods are reachable only through an ICommand
            /// reference; each call assigns the stored list instance to the control's
            /// SystemFunctions.
            /// </summary>
            bool ICommand.Unexecute()
            {
                ControlPanelForm form = LookupControlPanelForm(formId);

                var ctrl = FindControl(form, ctrlName) as ISystemFunctionSupport;
                ctrl.SystemFunctions = oldFuns;

                return true;
            }

            bool ICommand.Execute()
            {
                ControlPanelForm form = LookupControlPanelForm(formId);

                var ctrl = FindControl(form, ctrlName) as ISystemFunctionSupport;
                ctrl.SystemFunctions = newFuns;

                return true;
            }
        }

        // Records a single property change on a sited control and replays it by reflection,
        // resolving the grid's display name to the real CLR property name.
        internal class UndoProperty : ICommand
        {
            string ctrlName;
            string propertyName;
            object oldValue;
            object newValue;
            bool isChildProperty;
            FormId formId;

            /// <summary>
            /// Matches the display name from the property grid against each public property's
            /// display name and stores the real name. If nothing matches, a log entry is written
            /// and propertyName stays null, so Execute and Unexecute then return false.
            /// </summary>
            public UndoProperty(Control comp, string inPropertyName, object oldValue, object newValue, ControlPanelForm cpf)
            {
                ctrlName = comp.Site.Name;
                formId = cpf.form.FormId;

                PropertyInfo propInfo = null;
                foreach (PropertyInfo possPropInfo in comp.GetType().GetProperties())
                {
                    // Example: a property named Text carrying DisplayName("Label") matches an
                    // inPropertyName of "Label", not "Text".
                    String strPropName = GetPropertyDisplayName(possPropInfo);
                    if (strPropName == inPropertyName)
                    {
                        propInfo = possPropInfo;
                        propertyName = possPropInfo.Name;
                        break;
                    }
                }
                if (propInfo == null)
                {
                    EventLog.TeltaNexLog.Log(0, logType.File, logCategory.Application, logPriority.Medium, DateTime.Now, "Custom Control Panel", "Unable to find the property '" + inPropertyName +
                    "' to make undo action.  ");
                    return;
                }

                this.oldValue = oldValue;
                this.newValue = newValue;
            }

            /// <summary>
            /// Grid-aware constructor that uses the parent grid item to tell a top-level property
            /// from a sub-property of an expandable value.
            /// </summary>
            public UndoProperty(Control comp, string inPropertyName, string parentName, GridItemType parentType, object oldValue, object newValue, GridItem gridItem, ControlPanelForm cpf)
            {
                ctrlName = comp.Site.Name;
                formId = cpf.form.FormId;
                // GetThePropertyInfo may set isChildProperty as a side effect, which the branch
                // below depends on.
                var propInfo = GetThePropertyInfo(comp, inPropertyName, parentName, parentType, gridItem);

                if (propInfo != null)
                {
                    propertyName = propInfo.Name;
                }
                else
                {
                    EventLog.TeltaNexLog.Log(0, logType.File, logCategory.Application, logPriority.Medium, DateTime.Now, "Custom Control Panel", "Unable to find the property '" + inPropertyName +
                    "' to make undo action.  ");
                    return;
                }
                if (isChildProperty)
                {
                    // For a child property the stored values are the parent property's current
                    // object; the named sub-property is then looked up by real name on that
                    // object's type.
                    this.oldValue = propInfo.GetValue(comp, null);
                    this.newValue = this.oldValue;
                    foreach (PropertyInfo propInfoRecurse in this.oldValue.GetType().GetProperties())
                    {
                        if (propInfoRecurse.Name == inPropertyName)
                        {
                            MethodInfo mi = propInfoRecurse.GetSetMethod();
                            if (mi != null)
                            {
                                propInfoRecurse.SetValue(this.newValue, newValue, null);
                                propInfoRecurse.SetValue(this.oldValue, oldValue, null);
                                break;
                            }
                            // A sub-property with no setter cannot be replayed, so a low-priority
                            // log entry is written and the values stay as fetched.
                            EventLog.TeltaNexLog.Log(0, logType.File, logCategory.Application, logPriority.Low, DateTime.Now, "Custom Control Panel", "Unable to Undo (Ctrl+Z) changes to the '" + inPropertyName +
                                "'property under '" + propertyName + "'. ");
                            break;
                        }

                    }
                }
                else
                {
                    // Top-level properties store the raw values passed in from the grid.
                    this.oldValue = oldValue;
                    this.newValue = newValue;
                }

            }

            /// <summary>
            /// True when a new value was recorded; for a child property this is the fetched parent
            /// object.
            /// </summary>
            public bool HasNewValue => newValue != null;

            public string PropertyName => propertyName;

            /// <summary>
            /// Returns the first DisplayNameAttribute's text, searching inherited attributes, or
            /// the raw property name when none is present.
            /// </summary>
            public string GetPropertyDisplayName(PropertyInfo pi)
            {
                var retString = pi.Name;
                var pda = pi.GetCustomAttributes(typeof(DisplayNameAttribute), true);
                if (pda != null && pda.Length > 0)
                {
                    var pd = (DisplayNameAttribute)pda[0];
                    retString = pd.DisplayName;
                }
                return retString;
            }        

            public PropertyInfo GetThePropertyInfo(Component comp, string propName, string parentName, GridItemType parentType, GridItem gridItem)
            {
                // A grid item without a property descriptor cannot be resolved, and the caller
                // then logs and leaves propertyName unset.
                if (gridItem.PropertyDescriptor == null) return null;
                var propType = gridItem.PropertyDescriptor.PropertyType;
                var compType = gridItem.PropertyDescriptor.ComponentType;
                foreach (var possProp in comp.GetType().GetProperties())
                {
                    var displayPropName = GetPropertyDisplayName(possProp);
                    // Two kinds of match, first one in reflection order wins: a direct property
                    // whose display name and type match the edited item and whose parent grid item
                    // is a category; or the parent property, whose display name equals the parent
                    // item's name and whose type is the component type that owns the edited
                    // sub-property.
                    if ((displayPropName == propName) && (propType == possProp.PropertyType) && parentType == GridItemType.Category)
                    {
                        return possProp;
                    }
                    else if ((parentName == displayPropName) && (compType == possProp.PropertyType))
                    {
                        isChildProperty = true; //later to establish if this is a child property
                        return possProp;
                    }
                }
                return null;
            }

            public bool Unexecute()
            {
                // Unresolved properties cannot be replayed, so the command reports failure.
                if (String.IsNullOrEmpty(propertyName))
                    return false;

                ControlPanelForm form = LookupControlPanelForm(formId);
                var ctrl = FindControl(form, ctrlName);

                // The reflection PropertyInfo sets the value while the TypeDescriptor descriptor
                // of the same name is what the change service is told about.
                var type = ctrl.GetType();
                var prop = type.GetProperty(propertyName);
                var compServ = form.ComponentChangeService;
                var props = TypeDescriptor.GetProperties(type);
                var currProp = props.Find(propertyName, false);
                compServ.OnComponentChanging(ctrl, currProp);

                prop.SetValue(ctrl, oldValue, null);

                // Renaming the panel also tells the form, passing the name being left first and
                // the name being restored second.
                if (propertyName == "PanelName")
                {
                    form.UpdatePanelName((String)newValue, (String)oldValue);
                }

                compServ.OnComponentChanged(ctrl, currProp, newValue, oldValue);

                // The grid is refreshed last so it shows the restored value.
                form.PropertyEditor.RefreshGrid();

                return true;
            }

            public bool Execute()
            {
                // Execute is the exact mirror of Unexecute, applying newValue and passing the
                // panel rename in the forward direction.
                if (String.IsNullOrEmpty(propertyName))
                    return false;

                ControlPanelForm form = LookupControlPanelForm(formId);
                var ctrl = FindControl(form, ctrlName);

                var type = ctrl.GetType();
                var prop = type.GetProperty(propertyName);
                var compServ = form.ComponentChangeService;
                var props = TypeDescriptor.GetProperties(type);
                var currProp = props.Find(propertyName, false);
                compServ.OnComponentChanging(ctrl, currProp);

                prop.SetValue(ctrl, newValue, null);

                if (propertyName == "PanelName")
                {
                    form.UpdatePanelName((String)oldValue, (String)newValue);
                }
                compServ.OnComponentChanged(ctrl, currProp, oldValue, newValue);

                form.PropertyEditor.RefreshGrid();

                return true;
            }
        }
        internal partial class UndoDesignerProperty : ICommand
        {
            /// <summary>
            /// Records a designer-level property change on the form's custom form; the descriptor
            /// kept here is used both for change notifications and as a setter when the designer
            /// has no matching property.
            /// </summary>
            string propertyName;
            object oldValue;
            object newValue;
            System.ComponentModel.PropertyDescriptor propertyDesc;
            FormId formId;

            /// <summary>
            /// Only the form id is stored, so the form and its designer are looked up again each
            /// time the change is undone.
            /// </summary>
            public UndoDesignerProperty(ControlPanelForm form, string propertyName, object oldValue, object newValue, System.ComponentModel.PropertyDescriptor propertyDesc)
            {
                formId = form.form.FormId;
                this.propertyName = propertyName;
                this.propertyDesc = propertyDesc;
                this.oldValue = oldValue;
                this.newValue = newValue;
            }

            public bool Unexecute()
            {
                var form = LookupControlPanelForm(formId);
                // The target is the form's CustomForm; its designer host comes from the site
                // container and its designer is cast to ParentControlDesigner.
                var ctrl = form.CustomForm;
                var ctrlType = ctrl.GetType();
                var serviceContainer = (IDesignerHost)ctrl.Site.Container;
                //Need to call this to have the designer updated with the new properties
                ParentControlDesigner controlDesigner = (ParentControlDesigner)serviceContainer.GetDesigner(ctrl);
                IComponentChangeService compServ = ((IComponentChangeService)serviceContainer.GetService(typeof(IComponentChangeService)));
                compServ.OnComponentChanging(ctrl, propertyDesc);
                //We have to set grid size like this because a call to RecalcControlLayout doesn't work
                //if you set a property the traditional way so it's necessary for panel Visibility
                if (propertyName == "Width" || propertyName == "Height")
                {
                    // Width and Height are written into the designer's non-public GridSize,
                    // changing only the named dimension. Example: GridSize 8x8 and undoing Width
                    // with oldValue 16 writes 16x8, and the notification reports 16x8 as old and
                    // 8x8 as new.
                    var setGridSize = controlDesigner.GetType().GetProperty("GridSize", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    var tmpSize = (Size)setGridSize.GetValue(controlDesigner, null);
                    var oldSize = new Size(tmpSize.Width, tmpSize.Height);
                    if (propertyName == "Width")
                    {
                        tmpSize.Width = (int)oldValue;
                    }
                    else if (propertyName == "Height")
                    {
                        tmpSize.Height = (int)oldValue;
                    }
                    setGridSize.SetValue(controlDesigner, tmpSize, null);
                    compServ.OnComponentChanged(ctrl, propertyDesc, tmpSize, oldSize);

                }
                else
                {
                    //We can not set certain properties (such as AutoSize)
                    //Must do it this way, set the Designer instead of the control itself
                    var prop = controlDesigner.GetType().GetProperty(propertyName, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    //enumerated types such as scrollbars will not be found because their Property name will already be the name
                    //recast it to a PropertyDescriptor and set it is necessary to follow through with the Undo.
                    if (prop == null)
                        propertyDesc.SetValue(controlDesigner, oldValue);
                    else if (prop != null)
                        prop.SetValue(controlDesigner, oldValue, null);
                    // The change notification is raised after the value is written, closing the
                    // OnComponentChanging call made above.
                    compServ.OnComponentChanged(ctrl, propertyDesc, newValue, oldValue);
                }

                return true;
            }
        }
    }
}
