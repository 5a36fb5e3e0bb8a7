/*
 * Implements the panel designer's editing commands and the guards that decide whether each command
 * is enabled. The guards read the cached `_selectionInfo` summary, the designer's selection
 * service, the clipboard, or the `SelectedGroups` list. Spacing and alignment commands turn
 * `SelectedGroups` into movement vectors through `LayoutHelper` and apply them with `Move`.
 * Sizing, centering, grid and z-order commands go to the designer's standard commands through
 * `menuService`. Edits that change attachments, such as removing parameters, importing from the
 * clipboard or deleting, first record undo objects with `Caretaker.Instance` so they can be
 * reversed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Utilities;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Components;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Graphs;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using TELTANEX.VALRIBEX.Controls.Interfaces;
using TELTANEX.VALRIBEX.Controls.SystemControlFunctions;
using TELTANEX.VALRIBEX.Components.Interfaces;
using Caliburn.Micro;
using FlagList = System.Collections.Generic.Dictionary<Utilities.FormId, System.Collections.Generic.HashSet<System.Windows.Forms.Control>>;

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
                                          ISupportMenu,
                                          IWindowViewModel,
                                          IHaveCCPDesignerVisibilityInfo,
                                          IUndoControl,
                                          ISupportLayout<Point>,
                                          IHandle<SelectionEvent>,
                                          IHavePanelPresets
  {
    // Default docking settings for the designer window; `DefaultDisplaySettings` returns this
    // instance and its setter replaces it.
    private DockManagerSettings _displaySettings =
      new DockManagerSettings(true, Infragistics.Windows.DockManager.PaneLocation.Unpinned, true, true, false, false, false, false);

    private Size gridSize = new Size(8, 8);
    private Hashtable ctrlsParentHash = new Hashtable();
    private int transactionType = -1;
    private Point menuPnt = new Point(0, 0);
    
    // Strips attachments from every selected control. Graphs are cleared in place, state-variable
    // controls are detached, and system-function lists are set to null. A control that is both a
    // state-variable control and a system-function host has both removed. An empty or null
    // selection returns before any undo is recorded or the grid is refreshed.
    public void RemoveParametersCommand()
    {
      System.Collections.Generic.List<Control> ctrlList = GetCtrlListFromSelection();
      if (ctrlList == null || ctrlList.Count == 0)
      {
        return;
      }

      // Collects one undo per changed control so the whole removal is registered with the
      // Caretaker as a single entry.
      UndoComposite undos = new UndoComposite();
      foreach (Control control in ctrlList)
      {
        IGraph graph_control = control as IGraph;
        if (graph_control != null)
        {
          // Graph parameters are cleared without adding an undo, and `continue` skips the
          // state-variable and system-function checks for graphs.
          graph_control.ClearAllParameters();
          continue;
        }

        TeltaNexSVControl sv_control = control as TeltaNexSVControl;
        if (sv_control != null)
        {
          if (sv_control.StateVariableItems.Length > 0)
          {
            // pull off the attachments from the control.
            StateVariableItem[] newItems = new StateVariableItem[0];
            // The undo captures the current items and the empty replacement before `Detach` runs,
            // so it still holds the old attachments afterwards.
            UndoSVAttach undo = new UndoSVAttach(this, sv_control, sv_control.StateVariableItems, newItems);
            undos.Add(undo);
            sv_control.Detach();
          }
        }

        ISystemFunctionSupport sysFunction_control = control as ISystemFunctionSupport;
        if (sysFunction_control != null)
        {
          if (sysFunction_control.SystemFunctions != null)
          {
            // SystemFunction list is modified in place, so we cannot use it as a single element
            // We will copy the list into a new list, and make the remove to that list.
            // On the undo, we'll copy back without the remove.
            UndoSystemFunctions undo = new UndoSystemFunctions(this, sysFunction_control, sysFunction_control.SystemFunctions, null);
            undos.Add(undo);
            sysFunction_control.SystemFunctions = null;
          }
        }
      }
      // The composite is registered after the loop, once every control's undo has been added.
      Caretaker.Instance.Add(undos);

      // Both refreshes run after the changes so the property grid and the cached selection summary
      // reflect the detached controls.
      UpdatePropertyGrid();
      UpdateSelectionInfo();
    }
    public void BringForwardCommand()
    {
      // The z-order undo is set up before the standard command runs, so it can see the order as it
      // was before the change.
      SetupZOrderUndo();

      menuService.GlobalInvoke(StandardCommands.BringForward);
    }
    public void SendBackwardCommand()
    {
      SetupZOrderUndo();

      menuService.GlobalInvoke(StandardCommands.SendBackward);
    }
    public void MakeHorizontalSpacingEqualCommand()
    {
      // With Forward order and a gap measure of next start minus this end, A at X=0 with width 20
      // and B at X=50 have a gap of 30.
      var ar = SelectedGroups;

      // Equal spacing evens the gaps between neighbours (the next one's start less this one's end).
      Move(LayoutHelper<Point>.MakeEqualSpaceVectors(ar, LayoutAxis.Horizontal, LayoutOrder.Forward,
                                                     (el, next) => next.Location.X - (el.Location.X + el.Width)));
    }
    public void IncreaseHorizontalSpacingCommand()
    {
      // `SPACING_DEFAULT` is added to each horizontal gap; the decrease command passes its
      // negative.
      Move(LayoutHelper<Point>.MakeSpacingVectors(SelectedGroups, LayoutAxis.Horizontal, SPACING_DEFAULT));
    }
    public void DecreaseHorizontalSpacingCommand()
    {
      Move(LayoutHelper<Point>.MakeSpacingVectors(SelectedGroups, LayoutAxis.Horizontal, -SPACING_DEFAULT));
    }
    public void ConcatenateHorizontalSpacingCommand()
    {
      // Fit spacing is keyed on each item's left edge, so the items are packed against one another
      // along X.
      var ar = SelectedGroups;

      Move(LayoutHelper<Point>.MakeFitSpacingVectors(ar, LayoutAxis.Horizontal,
                                                     el => el.Location.X));
    }
    public void MakeVerticalSpacingEqualCommand()
    {
      // The key is the top edge plus height, so a control at Y=10 with height 20 ends at 30.
      var ar = SelectedGroups;

      // Vertical equal spacing mirrors the horizontal version.
      Move(LayoutHelper<Point>.MakeEqualSpaceVectors(ar, LayoutAxis.Vertical, LayoutOrder.Forward,
                                                     (el, next) => next.Location.Y - (el.Location.Y + el.Height)));
    }
    public void IncreaseVerticalSpacingCommand()
    {
      Move(LayoutHelper<Point>.MakeSpacingVectors(SelectedGroups, LayoutAxis.Vertical, SPACING_DEFAULT));
    }
    public void DecreaseVerticalSpacingCommand()
    {
      Move(LayoutHelper<Point>.MakeSpacingVectors(SelectedGroups, LayoutAxis.Vertical, -SPACING_DEFAULT));
    }
    public void ConcatenateVerticalSpacingCommand()
    {
      var ar = SelectedGroups;

      // Keyed on the top edge, this is the vertical form of the horizontal concatenate command.
      Move(LayoutHelper<Point>.MakeFitSpacingVectors(ar, LayoutAxis.Vertical,
                                                     el => el.Location.Y));
    }
    public void SizeToGridCommand()
    {
      // This command and the three sizing commands below go straight to the designer's standard
      // commands, which work on the designer's own selection rather than on `SelectedGroups`.
      menuService.GlobalInvoke(StandardCommands.SizeToGrid);
    }
    public void MakeSameWidthCommand()
    {
      menuService.GlobalInvoke(StandardCommands.SizeToControlWidth);
    }
    public void MakeSameHeightCommand()
    {
      menuService.GlobalInvoke(StandardCommands.SizeToControlHeight);
    }
    public void MakeSameUniformCommand()
    {
      menuService.GlobalInvoke(StandardCommands.SizeToControl);
    }

    // Starting from an empty delegate lets the event be raised without a null check.
    public event EventHandler PossibleCommandsChanged = delegate { };

    // Builds the undo record for deleting the current selection and registers it with the
    // Caretaker. Returns null when no selected component is a `Control`.
    private UndoDeleteControl CreateUndoOfControlDeletion()
    {
      UndoDeleteControl command = null;
      ISelectionService comms = (ISelectionService)rootDS.GetService(typeof(ISelectionService));
      ICollection controls = comms.GetSelectedComponents();

      // Clears the property editor's object before the selected controls are gathered.
      teltanexPropertyEditor.SelectedObject = null;

      List<Control> componentControls = new List<Control>();

      foreach (object o in controls)
      {
        Control c = o as Control;
        if (c != null)
          componentControls.Add(c);
      }

      // Non-control components are already dropped, so a selection with no controls creates no
      // undo.
      if (componentControls.Count > 0)
      {
        List<Control> toBeDeletedControlList = new List<Control>();

        foreach (Control c in componentControls)
        {
          // A direct child of the panel is always recorded. Deeper controls are skipped when an
          // ancestor is also selected: if a group box G and its button B are both selected, only G
          // goes into the list.
          if (c.Parent == CustomForm)
          {
            toBeDeletedControlList.Add(c);
          }
          else
          {
            // if any ancestor of this control is in the list of 
            // controls to be deleted, don't add it to the list
            if (IsControlParentInList(c, componentControls))
              continue;

            toBeDeletedControlList.Add(c);
          }
        }

        command = new UndoDeleteControl
                       (this, toBeDeletedControlList);
        Caretaker.Instance.Add(command);
      }

      return command;
    }


    // The explicit interface guards forward to the public methods, so both entry points give the
    // same answer.
    bool IGuardClipboardCommands.CanCut
    {
      get { return CanCut(); }
    }
    bool IGuardClipboardCommands.CanCopy
    {
      get { return CanCopy(); }
    }
    bool IGuardClipboardCommands.CanPaste
    {
      get { return CanPaste(); }
    }

    // Requires at least one control and no control marked as not copy/paste-able. It returns false
    // until a selection summary exists. `CanCopy`, `CanOrder`, `CanDuplicate` and
    // `CanDuplicateSpecial` apply the same test.
    public bool CanCut()
    {
      if (_selectionInfo == null)
        return false;
      return _selectionInfo.HasControl && !_selectionInfo.HasNonCopyPasteControl;
    }

    public bool CanCopy()
    {
      if (_selectionInfo == null)
        return false;

      return _selectionInfo.HasControl && !_selectionInfo.HasNonCopyPasteControl;
    }

    public bool CanPaste()
    {
      return ClipboardContainsAtLeastOneValidControl();
    }

    // Reads the designer-components clipboard format as bytes, converts them to text, and returns
    // true as soon as one top-level control type is allowed in this designer host.
    private bool ClipboardContainsAtLeastOneValidControl()
    {
      // had to put this try/catch block in b/c sometimes the clipboard just
      // doesn't work.  It is purely intermittent.
      try
      {
        object contents = Clipboard.GetData("CF_DESIGNERCOMPONENTS_V2");
        if (contents == null)
          return false;

        byte[] contentsBytes = contents as byte[];
        string contentsStr = StringHelper.ByteArrayToString(contentsBytes);
        // `OPEN_TAG` captures a `Control` start tag and its `Type` attribute. The balancing group
        // pushes `STACKCOUNTER` on each nested `<Control` and pops it on each `</Control`. The
        // `(?(STACKCOUNTER)(?!))` test fails while any nested tag is still open, so the lazy body
        // stretches to the matching close tag. `<ControlProperties />` and `<Controls />` come
        // first so they are not counted as nested opens.
        Regex controlRegex = new Regex(@"(?<OPEN_TAG><Control[^>]*Type=""(?<TYPE>[^""]+)""[^>]*>)(?<INNER_DATA>(?><ControlProperties />|<Controls />|<Control(?<STACKCOUNTER>)|</Control(?<-STACKCOUNTER>)|.|\n)*?(?(STACKCOUNTER)(?!)))(?<CLOSE_TAG_LABEL></Control>)");
        // Matches do not overlap, so nested controls sit inside an outer match's `INNER_DATA` and
        // only top-level control types are tested.
        foreach (Match match in controlRegex.Matches(contentsStr))
        {
          // get the index of each control type so we can see if its okay to paste it in this panel
          string type = match.Groups["TYPE"].Value;
          if (ControlFilteringHelper.IsControlAllowedInThisContext(type, host, null).Success)
          {
            return true;
          }
        }
      }
      catch { }//where no data was on the clipboard or the clipboard is frown up

      // This is reached when no control type is allowed, when no type is found, or when any
      // clipboard or parsing step throws.
      return false;
    }

    // True only when a selection summary exists, it contains a control, and the summary marks the
    // selection as deletable.
    public bool CanDelete()
    {
      if (_selectionInfo == null)
        return false;
      if (!_selectionInfo.HasControl)
        return false;
      return _selectionInfo.DeletableControl;
    }

    // Paste-as needs exactly one selected item whose primary selection accepts imports or pastes,
    // plus at least one state variable readable from the clipboard.
    public bool CanPasteAs()
    {
      if (_selectionInfo == null)
        return false;

      if (_selectionInfo.SelectionCount == 1)
      {
        ISelectionService comms = (ISelectionService)rootDS.GetService(typeof(ISelectionService));

        if (comms.PrimarySelection is IAcceptsImportOrPaste)
        {
          if (GetPasteAsSVsFromClipboard().Count > 0)
            return true;
        }
      }

      return false;
    }

    public bool CanImportFromClipboard()
    {
      if (_selectionInfo == null)
        return false;

      // Import needs a state-variable control in the selection and the target check in
      // `IsOkayToImportOntoSelectedControl`.
      return _selectionInfo.HasSVControl && IsOkayToImportOntoSelectedControl();
    }

    public bool CanClearAllParameters()
    {
      if (_selectionInfo == null)
        return false;
      return _selectionInfo.HasAttachedControls;
    }

    public bool CanReaddressControls()
    {
      if (_selectionInfo == null)
        return false;
      return _selectionInfo.HasSVControl;
    }

    // Sizing and spacing need at least two entries in `SelectedGroups`, and the panel itself must
    // not be selected.
    public bool CanSize()
    {
      return SelectedGroups.Count > 1 && !IsCCPSelected;
    }
    public bool CanSpace()
    {
      return SelectedGroups.Count > 1 && !IsCCPSelected;
    }
    public bool CanOrder()
    {
      // Like the other guards, this one checks _selectionInfo for null first.
      if (_selectionInfo == null)
        return false;
      return _selectionInfo.HasControl && !_selectionInfo.HasNonCopyPasteControl;
    }
    // Returns false as soon as any selected item is not groupable. Otherwise it returns true only
    // when the items resolve to more than one group owner, so there is something to merge.
    public bool CanGroupControls()
    {
      // you may not group non-groupable controls
      List<IGroupable> groupableObjects = new List<IGroupable>();
      foreach (object item in GetSelectionArray())
      {
        IGroupable groupable = item as IGroupable;
        if (groupable == null)
          return false;
        groupableObjects.Add(groupable);
      }

      // for this to make sense, there must be at least two groups represented
      List<IGroupable> owners = GroupOwner.GetGroupOwnersForSet(groupableObjects);
      if (owners.Count > 1)
        return true;

      return false;
    }
    public bool CanUngroupControls()
    {
      object[] objArray = GetSelectionArray();

      // you may not group non-groupable controls
      List<IGroupable> groupableObjects = new List<IGroupable>();
      foreach (object item in objArray)
      {
        IGroupable groupable = item as IGroupable;
        if (groupable == null)
          return false;
        groupableObjects.Add(groupable);
      }

      List<IGroupable> owners = GroupOwner.GetGroupOwnersForSet(groupableObjects);
      // Fewer owners than selected items means some items share an owner. For example, 3 selected
      // items with 2 owners gives true.
      if (owners.Count < objArray.Length)
        return true;

      return false;
    }
    public bool CanAlign()
    {
      // Single alignment needs only one entry in `SelectedGroups`; `CanAlignMultiple` below needs
      // two.
      return SelectedGroups.Count >= 1 && !IsCCPSelected;
    }
    public bool CanFind()
    {
      return false;
    }
    public bool CanAlignMultiple()
    {
      return SelectedGroups.Count > 1 && !IsCCPSelected;
    }

    public bool CanDuplicate()
    {
      if (_selectionInfo == null)
        return false;
      return _selectionInfo.HasControl && !_selectionInfo.HasNonCopyPasteControl;
    }
    public bool CanDuplicateSpecial()
    {
      if (_selectionInfo == null)
        return false;
      return _selectionInfo.HasControl && !_selectionInfo.HasNonCopyPasteControl;
    }

    // Copying a visual needs exactly one selected control, and the primary selection must be a
    // `TeltaNexControl`.
    public bool CanCopyVisual()
    {
      if (_selectionInfo == null)
        return false;

      return _selectionInfo.HasControl
             && _selectionInfo.SelectionCount == 1
             && GetSelectedTeltaNexControl() != null;
    }
    // Pasting a visual also needs stored source-control properties. It returns false when the
    // property list is null or has no selected entry.
    public bool CanPasteVisual()
    {
      if (_selectionInfo == null)
        return false;

      if (_selectionInfo.HasControl && GetSelectedTeltaNexControl() != null
          && _copyPasteProperties_Control != null)
      {
        // if any items are marked "IsSelected"
        // can't do Select All as a Paste
        if (_copyPasteProperties_Properties != null)
          return _copyPasteProperties_Properties.Any(x => x.IsSelected);
      }
      return false;
    }

    // Reads the primary selection from the host's selection service. Any other primary selection
    // type yields null.
    private TeltaNexControl GetSelectedTeltaNexControl()
    {
      ISelectionService comms = (ISelectionService)host.GetService(typeof(ISelectionService));

      TeltaNexControl control = comms.PrimarySelection as TeltaNexControl;
      return control;
    }



    // Parameter editing needs exactly one selected item, and the summary must report both a
    // state-variable control and `HasAPS`.
    public bool CanEditParameters()
    {
      if (_selectionInfo == null)
        return false;

      return _selectionInfo.HasSVControl
             && _selectionInfo.SelectionCount == 1
             && _selectionInfo.HasAPS;
    }

    public bool CanRemoveParameters()
    {
      if (_selectionInfo == null)
        return false;

      return _selectionInfo.HasAttachedControls;
    }

    ////////////////////////////////////////////////////
    //////////-----READDRESS HANDLING START-------///////
    ////////////////////////////////////////////////////
    
    public void RunReaddress(bool useSelectedControl)
    {
      PanelReaddressWizard reader = new PanelReaddressWizard();
      reader.Setup(this);
      reader.RunWizard(useSelectedControl);
      reader.Cleanup();
    }

    // True only when there is a current session, a panel is loaded, and the session refuses
    // changes to this panel's `FormId` string. The setter ignores its value.
    public bool WillBeClosed
    {
      get
      {
        ISession session = AccessControlProvider.Manager.CurrentSessionAccessor;
        FormId fId = FormIdOfPanelBeingDesigned;
        return session != null
            && fId != null
            && !AccessControlProvider.Manager.CurrentSessionAccessor.IsAllowedCustomPanelModify(fId.ToString());
      }
      set { }
    }

    ////////////////////////////////////////////////////
    //////////------READDRESS HANDLING END--------///////
    ////////////////////////////////////////////////////


    #region Alignable

    protected System.Collections.Generic.List<IAlignable<Point>> SelectedGroups
    {
      get
      {
        // Non-groupable items are dropped before owners are resolved.
        var items = GetSelectionArray().OfType<IGroupable>();
        var Groups = GroupOwner.GetGroupOwnersForSet(items);

        // When all items resolve to one owner, its discrete members are returned so alignment and
        // spacing can work inside that group. Selecting a single group of three controls therefore
        // gives three entries, while selecting two separate groups gives two.
        return Groups.Count == 1 ? Groups[0].GetDiscreteItems().OfType<IAlignable<Point>>().ToList()  : Groups.OfType<IAlignable<Point>>().ToList();
      }
    }

    public void AlignToGridCommand()
    {
      // Grid alignment and the two centering commands use the designer's standard commands rather
      // than `Move`.
      menuService.GlobalInvoke(StandardCommands.AlignToGrid);
    }
    public void AlignLeftCommand()
    {
      // Forward order keyed on the left edge lines the items up along X.
      Move(LayoutHelper<Point>.MakeAlignmentVectors(SelectedGroups, LayoutAxis.Horizontal, LayoutOrder.Forward,
                                                    el => el.Location.X));
    }
    public void AlignHorizontalCenterCommand()
    {
      // The alignment key is the centre. For example, X=10 and Width=30 give 25. Width/2 is
      // integer division, so odd widths round down.
      Move(LayoutHelper<Point>.MakeAlignmentVectors(SelectedGroups, LayoutAxis.Horizontal, LayoutOrder.Forward,
                                                    el => el.Location.X + el.Width / 2));
    }
    public void AlignRightCommand()
    {
      // Right and bottom alignment use the alternate order with a key of the far edge. For
      // example, X=10 and Width=30 give 40.
      Move(LayoutHelper<Point>.MakeAlignmentVectors(SelectedGroups, LayoutAxis.Horizontal, LayoutOrder.Alternate,
                                                    el => el.Location.X + el.Width));
    }
    public void AlignTopCommand()
    {
      // Keyed on the top edge; a control at Y=15 has key 15.
      Move(LayoutHelper<Point>.MakeAlignmentVectors(SelectedGroups, LayoutAxis.Vertical, LayoutOrder.Forward,
                                                    el => el.Location.Y));
    }
    public void AlignVerticalCenterCommand()
    {
      // The key is the vertical centre. For example, Y=5 and Height=11 give 10, because integer
      // division rounds 5.5 down to 5.
      Move(LayoutHelper<Point>.MakeAlignmentVectors(SelectedGroups, LayoutAxis.Vertical, LayoutOrder.Forward,
                                                    el => el.Location.Y + el.Height / 2));
    }
    public void AlignBottomCommand()
    {
      // Bottom alignment uses the alternate order keyed on the bottom edge. For example, Y=5 and
      // Height=20 give 25.
      Move(LayoutHelper<Point>.MakeAlignmentVectors(SelectedGroups, LayoutAxis.Vertical, LayoutOrder.Alternate,
                                                    el => el.Location.Y + el.Height));
    }
    public void CenterHorizontallyCommand()
    {
      menuService.GlobalInvoke(StandardCommands.CenterHorizontally);
    }
    public void CenterVerticallyCommand()
    {
      menuService.GlobalInvoke(StandardCommands.CenterVertically);
    }

    #endregion

    #region Imports-Exports

    // Attaches every state variable decoded from the parameter clipboard format to each selected
    // state-variable control. It does nothing when that format is absent or nothing is selected.
    public void ImportFromClipboardCommand()
    {
      if (Clipboard.ContainsData("LAHiQnetParameter"))
      {
        object clip = Clipboard.GetData("LAHiQnetParameter");
        string xmlData = ExtractLADataFromClipboard(clip);

        // there is a possibility that more than one parameter will be imported so we will handle
        // them as a list
        List<StateVariable> sVs = SV_XmlConverter.DecodeXml(xmlData);

        List<Control> groupedControls = GetCtrlListFromSelection();

        if (groupedControls != null && groupedControls.Count > 0)
        {
          // add to grouped ctrls
          foreach (object comp in groupedControls)
          {
            // Each control is handled on its own. Compatible controls are changed, each with its
            // own undo entry, while an incompatible one gets an error dialog and is left
            // unchanged.
            TeltaNexSVControl TeltaNexSVControl = comp as TeltaNexSVControl;
            if (TeltaNexSVControl != null)
            {
              bool bAllParmsAreCompatable = true;
              // Items are built for every variable before compatibility is known. A single
              // incompatible variable rejects the whole set for that control.
              List<StateVariableItem> newParms = new List<StateVariableItem>();
              foreach (StateVariable sv in sVs)
              {
                newParms.Add(new StateVariableItem(sv));

                if (!TeltaNexSVControl.SVIsCompatable(sv))
                  bAllParmsAreCompatable = false;
              }
              if (bAllParmsAreCompatable)
              {
                // record the current setting before we make a change
                UndoSVAttach command = new UndoSVAttach
                                               (this, TeltaNexSVControl, TeltaNexSVControl.StateVariableItems, newParms.ToArray());
                Caretaker.Instance.Add(command);

                TeltaNexSVControl.AddStateVariables(newParms);
                UpdatePropertyGrid();
              }
              else
              {
                // One dialog appears for each incompatible selected control.
                new Dialog<Answer>(DialogType.Error, TeltaNexStrings.APP_NAME,
                   "Some of the parameters you attempted to attach are not compatible with this control type.  The operation could not be completed.",
                   Answer.OK);
              }// end all are compatible
            }// end the control is a sv control
          }// end loop through the list of selected objects
        }// end the is items selected
      }// end if clipboard has a parameter
    }//end import from clipboard 

    #endregion Imports-Exports

    #region ISelectionProvider Members

    // Exposes the same items as `GetSelectionArray`, as an enumerable.
    public IEnumerable<object> GetSelection()
    {
      return GetSelectionArray().AsEnumerable();
    }

    #endregion

    #region IKeepRibbonLogicElsewhere Members

    public object[] ReapMeBeforeThese
    {
      // The returned array contains only the panel being designed.
      get { return new object[] { CustomForm }; }
    }

    public object InstanceWithMyRibbonLogic { get; set; }

    #endregion

    public override DocumentOrderOptions DockOrder
    {
      // Fixed dock order for this designer; `ReplacesViewsOfSameOrder` returns false.
      get { return DocumentOrderOptions.CUSTOMPANEL_SVATTACH; }
    }
    public override bool ReplacesViewsOfSameOrder
    {
      get { return false; }
    }
    public override DockManagerSettings DefaultDisplaySettings
    {
      get { return _displaySettings; }
      set { _displaySettings = value; }
    }

    // Set through `SetRemote`. It stays null when the host passes something that is not an
    // `IWindowRemote`.
    private IWindowRemote _remote;

    /// <summary>
    /// The window host hands the designer its remote when it hosts it.
    /// </summary>
    public void SetRemote(object remote)
    {
      _remote = remote as IWindowRemote;
    }

    public override IWindowRemote Remote
    {
      get { return _remote; }
    }

    public override IVenueElementKey AssociatedElementKey
    {
      get { return null; }
    }

    // Null when no panel is loaded.
    public FormId FormIdOfPanelBeingDesigned
    {
      get
      {
        if (form != null)
        {
          return form.FormId;
        }
        return null;
      }
    }

    // True when the panel itself is among the selected items. The size, space and align guards use
    // it to refuse layout commands on the panel.
    private bool IsCCPSelected
    {
      get
      {
        object[] items = GetSelectionArray();

        if( CustomForm != null && items != null && items.Contains(CustomForm))
        {
          return true;
        }

        return false;
      }
    }

    #region IHaveCCPDesignerVisibilityInfo Members

    public PresetCollection PanelPresets
    {
      get
      {
        // With no panel loaded, the getter returns null, and the setter does nothing when either
        // the panel or the new value is null.
        if (CustomForm != null)
        {
          return CustomForm.PanelPresets;
        }
        return null;
      }
      set
      {
        if (CustomForm != null && value != null)
        {
          CustomForm.PanelPresets.Clear();
          CustomForm.PanelPresets = value;
        }
      }
    }

    public IDesignerHost Host
    {
      get
      {
        return host;
      }
    }

    public DesignSurfaceManager DesignerManager
    {
      get
      {
        return dsm;
      }
    }

    #endregion

    #region ISupportMenu Members

    public CustomControlPanel CustomForm
    {
      // `CustomForm` and `MenuForm` both return the same `form` field, typed as the panel and as a
      // plain `Form`.
      get { return form; }
    }

    public Form MenuForm
    {
      get { return form; }
    }

    public IMenuCommandService MenuService
    {
      get { return menuService; }
    }

    #endregion

    internal IPropertiesGrid PropertyEditor
    {
      get
      {
        return teltanexPropertyEditor;
      }
    }

    // The parameterless constructor only builds the components; it does not set a panel, event
    // aggregator or state machine.
    public ControlPanelForm()
    {
      InitializeComponent();
    }
    /// <summary>
    /// This constructor is used for class-wide functions.  Sometimes this routine is called to copy a custom
    /// control panel, hence the copyOnly flag.  When a panel is copied for ux instances, copy only is true
    /// to prevent the internal foundation event subscriptions from being processed.
    /// </summary>
    /// <param name="form"></param>
    /// <param name="copyOnly"></param>
    /// <param name="events"></param>
    public ControlPanelForm(CustomControlPanel form, bool copyOnly, IEventAggregator events, IStateMachine stateMachine)
    {
      // The check happens before any field is set, so a null aggregator or state machine leaves no
      // half-built designer.
      if (events == null || stateMachine == null)
      {
        throw new ArgumentNullException("ControlPanelForm constructor");
      }

      // A copy-only instance skips building the designer components.
      if (!copyOnly)
      {
        InitializeComponent();
      }
      
      // The panel's scroll position is reset to the origin before it is stored.
      form.AutoScrollPosition = new Point(0, 0);// reset it to the top
      AllowDrop = true;
      this.form = form;
      _eventAggregator = events;
      _stateMachine = stateMachine;
    }



    #region IWindowViewModel Members

    public ServiceContainer ServiceContainer
    {
      get { return serviceContainer; }
    }

    public bool CloseWithNoUpdate
    {
      // True while the app is closing, or while a reset-all-state-variables or swap-to-hidden
      // action is suspended.
      get { return IsAppClosing || SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.ResetAllSV)
          || SuspendAction.ActionIsSuspended(SuspendAction.SuspendActionType.SwapControlFromToHidden); }
    }

    // Hidden from the property browser; get and set pass straight through to the base icon.
    [Browsable(false)]
    new public Icon Icon
    {
      get
      {
        return base.Icon;
      }
      set
      {
        base.Icon = value;
      }
    }
    #endregion
  }
}
