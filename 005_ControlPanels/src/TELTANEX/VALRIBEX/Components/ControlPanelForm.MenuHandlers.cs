/*
 * Handles the designer's context-menu commands for a control panel. Clipboard, z-order and verb
 * commands go through the menu service or through local methods. Clipboard commands then publish a
 * clipboard notification on the event aggregator. Structural commands act on the selection
 * service's selected components: adding labels, morphing controls to another type, linking graphs
 * to widget and selector panels, and inserting toolbox controls. Menu items carry their payload in
 * Tag: a designer verb, a target Type or a ToolboxItem. The click handlers read that payload back.
 * The helpers parse clipboard text for state variable addresses and build the insert submenus from
 * toolbox categories.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Windows.Forms;
using Caliburn.Micro;
using ControlPanels;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Components;
using TELTANEX.VALRIBEX.Components.Interfaces;
using TELTANEX.VALRIBEX.Components.Services;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Controls.SystemControlFunctions;
using TELTANEX.VALRIBEX.Graphs;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Storage;
using Utilities;

#endregion

namespace TELTANEX.VALRIBEX.Components
{
    public partial class ControlPanelForm : LegacyScreen, IDesignerPanel, IKeepRibbonLogicElsewhere, IClipboardCommands,
        IGroup, IEdit, IDelete, IDuplicate, IClipboardVisual, IOrder, IEditParameters, IAlign, ISize, ISpace, IReaddress, IThinkICan,
        IImportFromClipboard, ILaunch, IHaveSelectedItems, IInsertControls, IGuardClipboardCommands, IDontKnowMyRemote,
        IWindowViewModel, IHaveDockingPrecedence,
        IHaveCCPDesignerVisibilityInfo, IMustDieFirst, ICanCloseDuringActivation
    {
        #region Helper Functions

        /// <summary>
        /// Builds state variables from clipboard text. It reads a count from the StateVariableItems
        /// token, then reads five address values for each constituent in order. Each value becomes
        /// an attached StateVariableItem. The result is empty when the token is missing, a
        /// restricted type appears in the text, or the count is zero or less.
        /// </summary>
        List<StateVariable> GetPasteAsSVFromString(string str)
        {
            List<StateVariable> svList = new List<StateVariable>();

            int iIndexOfFirstPrimarySelectionToken = str.IndexOf("IsPrimarySelection");
            // The search starts at the first IsPrimarySelection token when one exists, otherwise
            // at 0, so StateVariableItems tokens before the primary selection are skipped.
            int iIndexOfConstituentSVItemsToken = str.IndexOf("StateVariableItems", (iIndexOfFirstPrimarySelectionToken != -1) ? iIndexOfFirstPrimarySelectionToken : 0);

            // paste as State Variables
            if (iIndexOfConstituentSVItemsToken != -1 && CheckPasteAsControlConstraints(str))
            {
                // On return the index sits just past the closing quote of the count. For example,
                // StateVariableItems="2" yields 2.
                int iConstituentCount = ExtractAddressPart(str, ref iIndexOfConstituentSVItemsToken, "StateVariableItems");	// number of constituent SVs

                if (iConstituentCount > 0)
                {
                    // Skips three characters past the count's closing quote to reach the item
                    // list. The end is the next StateVariableItems token less three characters,
                    // and the Substring length is end minus start plus one.
                    iIndexOfConstituentSVItemsToken += 3;
                    int iLastIndexOfConstitutentSVItemsToken = str.IndexOf("StateVariableItems", iIndexOfConstituentSVItemsToken) - 3;
                    str = str.Substring(iIndexOfConstituentSVItemsToken, iLastIndexOfConstitutentSVItemsToken - iIndexOfConstituentSVItemsToken + 1);	// list of constituent SV items
                    // One index is shared by every ExtractAddressPart call below, so each read
                    // continues after the previous value. NodeID, VdIndex, ObjID, svID and nubIdx
                    // must therefore appear in this order within each item.
                    int iCurrentIndex = 0;

                    for (int iCtr = 0; iCtr < iConstituentCount; iCtr++)				// for each constituent SV
                    {
                        // Extract information on constituent address for each Constituent SVItem
                        int iNodeNum = ExtractAddressPart(str, ref iCurrentIndex, "NodeID");
                        int iVdIdx = ExtractAddressPart(str, ref iCurrentIndex, "VdIndex");
                        int iObjID = ExtractAddressPart(str, ref iCurrentIndex, "ObjID");
                        int iSvID = ExtractAddressPart(str, ref iCurrentIndex, "svID");
                        int iNubIdx = ExtractAddressPart(str, ref iCurrentIndex, "nubIdx");

                        // The parsed ints are cast down to the widths that IQNetAddress and
                        // StateVariableItem take: ushort, byte and uint here, and ushort for the
                        // svID and nubIdx.
                        IQNetAddress constituentAddress = new IQNetAddress((ushort)iNodeNum, (byte)iVdIdx, (uint)iObjID);

                        // Create Constituent SVItem and get information on constituent SVItems, attach
                        StateVariableItem constituentSvItem = new StateVariableItem(constituentAddress, (ushort)iSvID, (ushort)iNubIdx);

                        // SV is read only after Attach. An item whose SV is still null afterwards
                        // is left out of the returned list.
                        constituentSvItem.Attach();

                        if (constituentSvItem.SV != null)			// create the properties panel and add it to the panel
                        {
                            svList.Add(constituentSvItem.SV);
                        }
                    }
                }
            }
            return svList;
        }

        /// <summary>
        /// Returns false when any entry of restrictedPasteAsTypes occurs anywhere in the text as a
        /// plain substring. An empty restriction list always passes.
        /// </summary>
        bool CheckPasteAsControlConstraints(string xmlString)
        {
            return !restrictedPasteAsTypes.Any(x => xmlString.Contains(x));
        }

        /// <summary>
        /// Finds the token at or after idx and parses the text between the next two double quotes
        /// as an int. It then moves idx to the character after the closing quote. With NodeID="12"
        /// VdIndex="3" and idx 0, it returns 12 and a following VdIndex call returns 3. Non-numeric
        /// text makes int.Parse throw.
        /// </summary>
        int ExtractAddressPart(string str, ref int idx, string token)
        {
            int iIndexOfFirstAddressPart = str.IndexOf(token, idx);
            int iBeginningOfConstituentSVInfo = str.IndexOf("\"", iIndexOfFirstAddressPart) + 1;
            int iEndOfConstituentSVInfo = str.IndexOf("\"", iBeginningOfConstituentSVInfo);
            int iPart = int.Parse(str.Substring(iBeginningOfConstituentSVInfo, iEndOfConstituentSVInfo - iBeginningOfConstituentSVInfo));

            idx = iEndOfConstituentSVInfo + 1;

            return iPart;
        }

        /// <summary>
        /// Morphing is allowed only when the primary selection and every selected component are
        /// TeltaNexControls. All of them must list the same supported morph types in the same order.
        /// Any non-control in the selection blocks the morph.
        /// </summary>
        bool ValidMorph(ISelectionService ss)
        {
            TeltaNexControl pc = ss.PrimarySelection as TeltaNexControl;
            if (pc == null || pc.SupportedMorphTypes == null)
                return false;
            foreach (object c in ss.GetSelectedComponents())
            {
                TeltaNexControl hc = c as TeltaNexControl;
                // The length check comes first, so the element-by-element comparison below never
                // indexes past the shorter array.
                if (hc == null || hc.SupportedMorphTypes == null || pc.SupportedMorphTypes.Length != hc.SupportedMorphTypes.Length)
                    return false;
                for (int i = 0; i < pc.SupportedMorphTypes.Length; ++i)
                    if (pc.SupportedMorphTypes[i] != hc.SupportedMorphTypes[i])
                        return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true when at least one selected TeltaNexSVControl may show at least one state
        /// variable decoded from the LAHiQnetParameter clipboard format. Selected items of other
        /// types are ignored. An empty clipboard format or an empty selection gives false.
        /// </summary>
        bool IsOkayToImportOntoSelectedControl()
        {
            bool isOkay = false;
            object data = Clipboard.GetData("LAHiQnetParameter");

            if (data == null)
                return false;

            string laClipboardString = ExtractLADataFromClipboard(data);

            var svList = SV_XmlConverter.DecodeXml(laClipboardString);
            var ctrlList = GetCtrlListFromSelection();

            // make sure the type of state variable being copied is of the same family of types as the item(s) you're pasting on and if not then don't do anything
            if (ctrlList != null && ctrlList.Count > 0)
            {
                foreach (var ctrl in ctrlList)
                {
                    var hsvc = ctrl as TeltaNexSVControl;

                    if (hsvc != null)
                    {
                        foreach (var sv in svList)
                        {
                            ControlType ct = StateVariableHelpers.GetControlType(sv);
                            // The entry for the state variable's control type lists the toolbox
                            // names that are allowed for it. The selected control's own toolbox
                            // name, taken from its ToolboxNameAttribute, must be in that list.
                            var validControlsForStateVariable = StateVariableControlContextMenu.MenuItemDictionary[ct];
                            string toolBoxName = GetTypeToolBoxName(hsvc.GetType());
                            if (validControlsForStateVariable.Contains(toolBoxName))
                            {
                                // There is no break and the flag is never reset, so one matching
                                // pair anywhere in the nested loops is enough for true.
                                isOkay = true;
                            }
                        }
                    }
                }
            }

            return isOkay;
        }

        /// <summary>
        /// Reads the first ToolboxNameAttribute on the type, searching base types too because
        /// inherit is true. Returns an empty string when the type has none.
        /// </summary>
        string GetTypeToolBoxName(Type type)
        {
            object[] attrObjs = type.GetCustomAttributes(typeof(ToolboxNameAttribute), true);
            if (attrObjs.Length == 0)
            {
                return string.Empty;
            }

            ToolboxNameAttribute toolBoxNameAttr = attrObjs[0] as ToolboxNameAttribute;
            string ret = "";
            if (toolBoxNameAttr != null)
            {
                ret = toolBoxNameAttr.GetName();
            }
            return ret;
        }

        /// <summary>
        /// Inserts a menu item for the designer verb at position idx unless the collection already
        /// has an item under that key. The verb is stored in Tag so OnVerb can invoke it on click.
        /// </summary>
        void AddVerbMenu(DesignerVerb verb, int idx)
        {
            if (controlsContextMenuStrip.Items.ContainsKey(verb.Text) == false)
            {	// is it already there (because we inserted the attach stuff)
                ToolStripMenuItem tsi = new ToolStripMenuItem(verb.Text, null, new EventHandler(OnVerb));
                tsi.Tag = verb;
                controlsContextMenuStrip.Items.Insert(idx, tsi);
            }
        }
        // event handlers
        void OnVerb(object sender, EventArgs args)
        {
            // The sender is cast directly, so this handler only works when attached to a
            // ToolStripMenuItem. An item whose Tag is not a DesignerVerb does nothing.
            ToolStripMenuItem tsi = (ToolStripMenuItem)sender;
            DesignerVerb verb = tsi.Tag as DesignerVerb;
            if (verb != null)
                verb.Invoke();
        }

        void OnRunPanel(object sender, EventArgs args)
        {
            // bring up the control panel
            Launch(false);
        }

        /// <summary>
        /// Copy and paste run through the menu service's global commands, while cut and delete call
        /// local methods. All four publish NotifyClipboardMessages after acting, so subscribers see
        /// the state after the change.
        /// </summary>
        void OnCopy(object sender, EventArgs args)
        {
            menuService.GlobalInvoke(StandardCommands.Copy);
            _eventAggregator.Publish(new NotifyClipboardMessages(), null);
        }

        void OnCut(object sender, EventArgs args)
        {
            Cut();
            _eventAggregator.Publish(new NotifyClipboardMessages(), null);
        }

        void OnPaste(object sender, EventArgs args)
        {
            menuService.GlobalInvoke(StandardCommands.Paste);
            _eventAggregator.Publish(new NotifyClipboardMessages(), null);
        }

        void OnDelete(object sender, EventArgs args)
        {
            Delete();
            _eventAggregator.Publish(new NotifyClipboardMessages(), null);
        }

        void OnSendToBack(object sender, EventArgs e)
        {
            // SetupZOrderUndo is called before the global command, so the undo record is prepared
            // while the old order is still in place.
            SetupZOrderUndo();
            menuService.GlobalInvoke(StandardCommands.SendToBack);
        }

        void OnBringToFront(object sender, EventArgs e)
        {
            SetupZOrderUndo();
            menuService.GlobalInvoke(StandardCommands.BringToFront);
        }

        void OnGroupControls(object sender, EventArgs e)
        {
            GroupCommand();
        }

        void OnUngroupControl(object sender, EventArgs e)
        {
            UngroupCommand();
        }


        void OnAlertInfo(object sender, EventArgs e)
        {
            // Acts only when the primary selection implements IControlAttachMode. The alert form
            // is shown modally and disposed after it closes.
            ISelectionService ss = (ISelectionService)rootDS.GetService(typeof(ISelectionService));
            IControlAttachMode cam = ss.PrimarySelection as IControlAttachMode;
            if (cam != null)
            {
                AttachAlertForm f = new AttachAlertForm(cam);
                f.ShowDialog();
                f.Dispose();
            }
        }

        /// <summary>
        /// Adds a label directly under each selected TeltaNexControl, at the same X and at Y plus
        /// the control's height. A control at (10,20) with a height of 30 gets its label at
        /// (10,50). All labels are created inside one designer transaction.
        /// </summary>
        void OnMakeLabel(object sender, EventArgs e)
        {
            // One transaction wraps all the labels created below. It is committed at the end even
            // when no selected item was a TeltaNexControl.
            DesignerTransaction dt = host.CreateTransaction("Insert Control");

            ISelectionService ss = (ISelectionService)rootDS.GetService(typeof(ISelectionService));

            List<Control> ctrlList = new List<Control>();
            foreach (Component c in ss.GetSelectedComponents())
            {
                TeltaNexControl pc = c as TeltaNexControl;
                if (pc != null)
                {
                    // must turn this on for the TeltaNexControl constructor to complete correctly.  It has to do with setting the PanelDisplayedIn
                    // property which the designer looks at to decide which resources to use.  Since the control is left visible,
                    // it would otherwise show up on the parent - so this turns off the setting of PanelDisplayedIn whilst we create the control
                    TeltaNexControl.CreatingControlOnCCPanel = true;
                    // The static flag is set only around CreateComponent and cleared right after.
                    // Controls created elsewhere are not affected.
                    TeltaNexAnnotation pa = host.CreateComponent(typeof(TeltaNexAnnotation)) as TeltaNexAnnotation;
                    TeltaNexControl.CreatingControlOnCCPanel = false;
                    pa.Location = new Point(pc.Location.X, pc.Location.Y + pc.Height);
                    // These settings apply to every label: top-center text and DisplayQBandwidth
                    // turned off. Text and size are set below depending on the source control's
                    // type.
                    pa.TextAlign = ContentAlignment.TopCenter;
                    pa.DisplayQBandwidth = false;

                    // An SV control without state variable info gets a label with no text set
                    // unless it is a TeltaNexButton. In that case the label lists the button's
                    // system function count.
                    if (pc is TeltaNexSVControl)
                    {
                        TeltaNexSVControl tmpSVControl = pc as TeltaNexSVControl;
                        if (tmpSVControl.StateVariableItemsInfo != null)
                        {
                            // A preset trigger with a non-empty TriggerName shows the name on the
                            // first line and the state variable info below it. With an empty name
                            // it shows only the info.
                            if (pc is TeltaNexPresetTrigger)
                            {
                                TeltaNexPresetTrigger tmpTrigger = pc as TeltaNexPresetTrigger;
                                if (tmpTrigger.TriggerName.Length == 0)
                                {
                                    pa.TextLines[0] = tmpSVControl.StateVariableItemsInfo;
                                }
                                else
                                {
                                    pa.TextLines[0] = tmpTrigger.TriggerName + "\n" + tmpSVControl.StateVariableItemsInfo;
                                }
                            }
                            else
                            {
                                pa.TextLines[0] = tmpSVControl.StateVariableItemsInfo;
                            }
                            // Labels holding state variable info get 100 by 100. Labels holding a
                            // system function count get 100 by 23.
                            pa.Size = new Size(100, 100);
                        }
                        else if (pc is TeltaNexButton)
                        {
                            TeltaNexButton tmp = pc as TeltaNexButton;
                            pa.TextLines[0] = (tmp.SystemFunctions.Count).ToString() + " system function(s)";
                            pa.Size = new Size(100, 23);
                        }
                    }
                    else if (pc is ISystemFunctionSupport)
                    {
                        ISystemFunctionSupport tmp = pc as ISystemFunctionSupport;
                        pa.TextLines[0] = (tmp.SystemFunctions.Count).ToString() + " system function(s)";
                        pa.Size = new Size(100, 23);
                    }
                    pa.Show();

                    // The label joins the source control's parent, so its Location is in the same
                    // coordinate space as pc.Location.
                    pc.Parent.Controls.Add(pa);

                    ctrlList.Add(pa);
                }
            }

            // The undo entry and the PanelChanged flag are set only when at least one label was
            // created.
            if (ctrlList.Count > 0)
            {
                UndoCreateControl dzo = new ControlPanelForm.UndoCreateControl(this, ctrlList);
                Caretaker.Instance.Add(dzo);
                CustomForm.PanelChanged = true;
            }

            dt.Commit();
        }

        /// <summary>
        /// Links graphs to widget and selector panels in the current selection. The first pass
        /// keeps the last EQ graph and the last dynamics graph found. The second pass links panels,
        /// and the EQ graph takes precedence when both graph types are selected. With no graph
        /// selected, no panel is changed.
        /// </summary>
        void OnCollaborationMenu(object sender, EventArgs e)
        {
            ISelectionService ss = (ISelectionService)rootDS.GetService(typeof(ISelectionService));

	        //check what is the primary selected control
	        TeltaNexEQGraph lge = null;
	        TeltaNexDynProcessorGraph dpe = null;
	        foreach (object selobject in ss.GetSelectedComponents())
	        {
                if (selobject is TeltaNexEQGraph)
                {
                    lge = (TeltaNexEQGraph)selobject;
                }
                else if (selobject is TeltaNexDynProcessorGraph)
                {
                    dpe = (TeltaNexDynProcessorGraph)selobject;
                }
	        }

            // These counters cap the links: two widget panels and one EQ selector for an EQ graph,
            // one widget panel for a dynamics graph, and one Channel selector for either graph.
            int wpCnt = 0;
            int spCnt = 0;
            int spChannelCnt = 0;

	        //check if there are any selection controls or widget panel controls selected.
	        foreach (object selobject in ss.GetSelectedComponents())
	        {
		        if (selobject is TeltaNexWidgetPanel)
		        {
			        TeltaNexWidgetPanel wp = (TeltaNexWidgetPanel)selobject;

			        //link selected widget panel to line graph and vice versa
			        if (lge != null)
			        {
				        // Example: with an EQ graph and widget panels W1, W2 and W3 selected in
				        // that order, W1 becomes WidgetPanelName and W2 becomes WidgetPanelBName.
				        // W3 has its GraphName cleared.
				        if (wpCnt == 0)
				        { //link the first widget panel to the line graph if there is one.
					        wp.GraphName			= lge.CtrlName;
					        lge.WidgetPanelName = wp.CtrlName;
					        wpCnt++;
				        }
				        else if (wpCnt == 1)
				        { //link the second widget panel to the line graph if there is one.
					        wp.GraphName			= lge.CtrlName;
					        lge.WidgetPanelBName = wp.CtrlName;
					        wpCnt++;
				        }
				        else
				        { //only link the first two widget panels to the line graph.
					        wp.GraphName = null;
				        }
			        }
			        else if (dpe != null)
			        {
				        if (wpCnt == 0)
				        { //link the first widget panel to the dynamics graph if there is one.
					        wp.GraphName = dpe.CtrlName;
					        dpe.WidgetPanelName = wp.CtrlName;
					        wpCnt++;
				        }
				        else
				        { //only link the first widget panel to the dynamics graph.
					        wp.GraphName = null;
				        }
			        }

		        }
                else if (selobject is TeltaNexSelectorPanel)
                {
                    TeltaNexSelectorPanel sp = (TeltaNexSelectorPanel)selobject;
                    if (lge != null)
                    {
                        if (sp.SelectorType == SelectorType.EQ)
                        {
                            if (spCnt == 0)
                            { //link the first selector panel to the line graph if there is one.
                                sp.GraphName = lge.CtrlName;
                                lge.SelectorPanelName = sp.CtrlName;
                                spCnt++;
                            }
                            else
                            { //only link the first selector panel to the line graph.
                                sp.GraphName = null;
                            }
                        }
                        else if (sp.SelectorType == SelectorType.Channel)
                        {
                            if (spChannelCnt == 0)
                            { //link the first Channel Simulated selector panel to the Channel Simulated graph if there is one.
                                sp.GraphName = lge.CtrlName;
                                lge.ChannelSelectorName = sp.CtrlName;
                                spChannelCnt++;
                            }
                            else
                            { //only link the first Channel Simulated selector panel to the Channel Simulated graph.
                                sp.GraphName = null;
                            }
                        }
                    }
                    else if (dpe != null)
                    {
                        // Only Channel selectors are linked to a dynamics graph. EQ selector
                        // panels keep their current GraphName in this case.
                        if (sp.SelectorType == SelectorType.Channel)
                        {
                            if (spChannelCnt == 0)
                            { //link the first Channel Simulated selector panel to the Channel Simulated graph if there is one.
                                sp.GraphName = dpe.CtrlName;
                                dpe.ChannelSelectorName = sp.CtrlName;
                                spChannelCnt++;
                            }
                            else
                            { //only link the first Channel Simulated selector panel to the Channel Simulated graph.
                                sp.GraphName = null;
                            }
                        }
                    }
                }
	        }
        }
        void OnCustomScale(object sender, EventArgs e)
        {
            ISelectionService ss = (ISelectionService)rootDS.GetService(typeof(ISelectionService));
            // Opens the custom scale editor only when the primary selection implements
            // ICustomScale. Otherwise nothing happens.
            ICustomScale cc = ss.PrimarySelection as ICustomScale;
            if (cc != null)
            {
                CustomScaleEditor se = new CustomScaleEditor();
                se.EditValueBody(cc, null);
            }
        }

        void OnVertexOperation(object sender, EventArgs e)
        {
            ISelectionService ss = (ISelectionService)rootDS.GetService(typeof(ISelectionService));
            IHProRegionButton hrb = ss.PrimarySelection as IHProRegionButton;
            if (hrb != null)
            {
                hrb.DoVertexOperation();
            }
        }

        void OnMorph(object sender, EventArgs args)
        {
            // The Tag holds the target control Type. The morph goes ahead only when ValidMorph
            // passes, meaning every selected item is a control with the same morph list as the
            // primary selection.
            Type newType = (Type)((ToolStripMenuItem)sender).Tag;		//knobselectors, listselector, matrixselector
            ISelectionService ss = (ISelectionService)rootDS.GetService(typeof(ISelectionService));
            if (newType != null && ValidMorph(ss))
            {
                List<Control> ctrlList = new List<Control>();
                foreach (object c in ss.GetSelectedComponents())
                {
                    TeltaNexControl pc = c as TeltaNexControl;
                    if (pc != null)
                    {
                        ctrlList.Add(pc);
                    }
                }
                if (ctrlList.Count > 0)
                {
                    MorphControl(ctrlList, newType);
                }
            }
        }

        /// <summary>
        /// Replaces each control in the list with a new component of newType. Each replacement
        /// carries over group membership, common properties via MorphMe, state variable items,
        /// widget panel assignments and the old child index. One undo entry covers the whole batch.
        /// The old controls are then destroyed, and the new ones become the selection.
        /// </summary>
        void MorphControl(List<Control> oldCtrlList, Type newType)
        {
            // The host comes from the first control's container, so the list must be non-empty.
            // OnMorph checks this before calling.
            IDesignerHost host = (IDesignerHost)oldCtrlList[0].Container;
            List<Control> newCtrlList = new List<Control>();
            // The group structure is copied before any control changes, so each new control is
            // inserted into a snapshot of the original grouping.
            var originalGroupStructure = GroupOwner.DuplicateGroupStructure(GroupOwner.GetGroupOwnersForSet(oldCtrlList.OfType<IGroupable>()));
            foreach (TeltaNexControl oldCtrl in oldCtrlList)
            {
                TeltaNexControl newCtrl;
                try
                {
                    // Both flags are raised only for the CreateComponent call. The finally block
                    // clears them whether creation succeeds or throws, and the catch rethrows the
                    // exception unchanged.
                    bProcessingUndo = true;
                    TeltaNexControl.CreatingControlOnCCPanel = true;
                    newCtrl = (TeltaNexControl)host.CreateComponent(newType);
                }
                catch
                {
                    throw;
                }
                finally
                {
                    TeltaNexControl.CreatingControlOnCCPanel = false;
                    bProcessingUndo = false;
                }

                if (oldCtrl is TeltaNexSVControl) // adjust size of original compatible conversions
                {
                    TeltaNexSVControl hsvc = (TeltaNexSVControl)oldCtrl;
                    StateVariableItem svItem = hsvc.GetPrimarySVItem();
                    if (svItem != null && svItem.SV != null)
                    {
                        // check for restricted conversions
                        if (newCtrl.ControlType == eControlCompatibility.AllNumbers ||
                            (byte)(svItem.ControlCompatibility & newCtrl.ControlType) != (byte)svItem.ControlCompatibility)
                        {
                            host.DestroyComponent(newCtrl);
                            Dialog<Answer> d = new Dialog<Answer>(DialogType.YesNoNeverStop, "Morphing Problem",
                                            "The target control is incompatible with source state variable", Answer.Ok);
                            // If the first control fails, nothing has been converted and the
                            // method returns with no undo entry. Otherwise the old list is trimmed
                            // to the controls already converted. With three selected and the third
                            // rejected, only the first two are recorded for undo and destroyed.
                            if (newCtrlList.Count == 0)
                                return;
                            oldCtrlList = oldCtrlList.GetRange(0, newCtrlList.Count);
                            break;
                        }
                    }
                }

                var iOldCtrl = oldCtrl as IGroupable;
                var iNewCtrl = newCtrl as IGroupable;
                if (iOldCtrl != null && iNewCtrl != null)
                {
                    // The new control takes the old control's ParentGuid. It is then inserted into
                    // each copied group structure.
                    iNewCtrl.ParentGuid = iOldCtrl.ParentGuid;
                    foreach (var item in originalGroupStructure)
                    {
                        GroupOwner.InsertDiscreetItemsIntoGroupStructure(item, newCtrl);
                    }
                }

                var originalControlParent = oldCtrl.Parent;
                WidgetAssignment[] savedAssignments = null;

                // Assignments of a parent widget panel are copied into new WidgetAssignment
                // objects before the swap. After the swap, entries that pointed at the old control
                // are redirected.
                if (originalControlParent is TeltaNexWidgetPanel)
                {
                    var hsw = (TeltaNexWidgetPanel)originalControlParent;
                    var hswAssignments = hsw.WidgetAssignments;
                    if (hswAssignments != null)
                    {
                        savedAssignments = new WidgetAssignment[hswAssignments.Length];

                        for (int i = 0; i < hswAssignments.Length; ++i)
                        {
                            savedAssignments[i] = new WidgetAssignment(hswAssignments[i]);
                        }
                    }
                }
                //save old properties
                newCtrl.MorphMe(oldCtrl); // shuffle common properties around

                if (oldCtrl is TeltaNexSVControl && newCtrl is TeltaNexSVControl)
                {
                    var newSvCtrl = (TeltaNexSVControl)newCtrl;
                    var oldSvCtrl = (TeltaNexSVControl)oldCtrl;

                    // Items set by MorphMe are kept. The old control's items are used only when
                    // the new control has none, and Attach runs in both cases.
                    if (newSvCtrl.StateVariableItems == null)
                    {
                        newSvCtrl.StateVariableItems = oldSvCtrl.StateVariableItems;
                    }
                    newSvCtrl.Attach();
                }

                // Add appends the new control, RemoveAt drops the old one at its index, and
                // SetChildIndex moves the new one into that slot. Example: old at index 2 of 5,
                // new added at 5, old removed, then new moved from 4 to 2.
                var indexOfOldControl = oldCtrl.Parent.Controls.GetChildIndex(oldCtrl);
                originalControlParent.Controls.Add(newCtrl);
                originalControlParent.Controls.RemoveAt(indexOfOldControl);
                originalControlParent.Controls.SetChildIndex(newCtrl, indexOfOldControl);
                // The old control is put back under its parent, so it is still attached when the
                // undo entry is built. It is detached and destroyed after the loop.
                oldCtrl.Parent = originalControlParent;

                // widget panel endpoints need to be swizzled
                if (savedAssignments != null)
                {
                    TeltaNexWidgetPanel hwp = (TeltaNexWidgetPanel)originalControlParent;
                    foreach (var item in savedAssignments)
                    {
                        // Matching is by reference to the old control. The stored name is updated
                        // for every match, but the control reference changes only when the new
                        // control is an SV control.
                        if (item._control == oldCtrl)
                        {
                            if (newCtrl is TeltaNexSVControl)
                            {
                                item._control = (TeltaNexSVControl)newCtrl;
                            }
                            item._controlName = newCtrl.CtrlName;
                        }
                    }
                    hwp.WidgetAssignments = savedAssignments;
                }
                newCtrlList.Add(newCtrl);
            }

            // One undo entry holds both lists, and it is added before the old controls are
            // destroyed.
            UndoMorphControl dmc = new ControlPanelForm.UndoMorphControl(this, oldCtrlList, newCtrlList);
            Caretaker.Instance.Add(dmc);

            foreach (TeltaNexControl oldCtrl in oldCtrlList)
            {
                oldCtrl.Parent = null;
                host.DestroyComponent(oldCtrl);
            }

            CustomForm.PanelChanged = true;

            // Selecting the new controls with a Click selection type makes them the current
            // selection once the morph is done.
            ISelectionService ss = (ISelectionService)host.GetService(typeof(ISelectionService));
            ss.SetSelectedComponents(newCtrlList.ToArray(), SelectionTypes.Click);
        }

        void OnInsertControl(object sender, EventArgs args)
        {
            // The Tag is the ToolboxItem stored by CreateControlMenuItem. The target is the
            // primary selection, or the form when nothing is selected. It then climbs parents
            // until it reaches a control that can hold children.
            ToolboxItem item = null;
            if (sender is ToolStripMenuItem)
                item = (ToolboxItem)((ToolStripMenuItem)sender).Tag;
            if (item != null)
            {
                ISelectionService selSvc = (ISelectionService)rootDS.GetService(typeof(ISelectionService));
                Control ctrl = selSvc.PrimarySelection == null ? CustomForm : (Control)selSvc.PrimarySelection;
                while (!NestedControlTranslator.CanBeParent(ctrl))
                    ctrl = ctrl.Parent;

                // menuPnt is in form coordinates and is translated into the target container's
                // local coordinates before insertion.
                Point pnt = OffsetControlPoint(ctrl, menuPnt);
                InsertControl(item.GetType(Host), pnt, ctrl, null, null);
            }
        }

        /// <summary>
        /// Subtracts the Location of each control from ctrl up to, but not including, CustomForm.
        /// ctrl must be CustomForm or inside it. Example: a panel at (50,40) inside a group at
        /// (10,10) turns form point (100,100) into (40,50).
        /// </summary>
        Point OffsetControlPoint(Control ctrl, Point pnt)
        {
            int iXOffSet = 0;
            int iYOffSet = 0;

            while (ctrl != CustomForm)
            {
                iXOffSet -= ctrl.Location.X;
                iYOffSet -= ctrl.Location.Y;

                ctrl = ctrl.Parent;
            }

            pnt.Offset(iXOffSet, iYOffSet);

            return pnt;
        }

        /// <summary>
        /// The item's display name and bitmap become the menu text and image. The Tag keeps the
        /// ToolboxItem for OnInsertControl.
        /// </summary>
        public ToolStripMenuItem CreateControlMenuItem(ToolboxItem item)
        {
            ToolStripMenuItem menuItem = new ToolStripMenuItem(item.DisplayName, item.Bitmap, new EventHandler(OnInsertControl));
            menuItem.Tag = item;
            return menuItem;
        }

        /// <summary>
        /// Loads the image from the resources of the assembly that holds TeltaNexControl, under the
        /// Images namespace prefix. If no resource has that name, the stream is null and the Bitmap
        /// constructor throws.
        /// </summary>
        public static void SetMenuItemImage(ToolStripMenuItem menuItem, string filename)
        {
            if (menuItem == null)
            {
                return;
            }

            // Resource names are formed by prepending the Images namespace prefix to the file
            // name, for example Basic.png under that prefix.
            string imagePath = "TELTANEX.VALRIBEX.Controls.Images." + filename;
            Assembly assembly;

            assembly = Assembly.GetAssembly(typeof(TeltaNexControl));

            menuItem.Image = new Bitmap(assembly.GetManifestResourceStream(imagePath));
        }

        /// <summary>
        /// Windows panels get the Basic, Image and Advanced submenus. Every other panel type gets
        /// Basic and Image, limited to iOS-compatible controls.
        /// </summary>
        void PopulateInsertMenu(ToolStripMenuItem parentMenu)
        {
            if (CustomForm.PanelType == CustomPanelTypes.Windows)
            {
                AddSubMenu(parentMenu, "Basic", "Basic.png");
                AddSubMenu(parentMenu, "Image", "Image.png");
                AddSubMenu(parentMenu, "Advanced", "Advanced.png");
            }
            else
            {
                AddSubMenuForiOS(parentMenu, "Basic", "Basic.png");
                AddSubMenuForiOS(parentMenu, "Image", "Image.png");
            }
        }

        /// <summary>
        /// Unlike AddSubMenu, this submenu is added before filtering, so it appears even when no
        /// toolbox item in the category is iOS compatible.
        /// </summary>
        void AddSubMenuForiOS(ToolStripMenuItem parentMenu, string subMenu, string filename)
        {
            ToolStripMenuItem tsi = new ToolStripMenuItem(subMenu);
            SetMenuItemImage(tsi, filename);
            parentMenu.DropDownItems.Add(tsi);

            IToolboxService svc = (IToolboxService)host.GetService(typeof(IToolboxService));
            ToolboxItemCollection toolboxItems = svc.GetToolboxItems(subMenu);
            foreach (ToolboxItem tbi in toolboxItems)
            {
                if (IosCompatibilityHelper.IsControlTypeIosCompatible(tbi))
                {
                    ToolStripMenuItem tsiCtrl = CreateControlMenuItem(tbi);
                    tsi.DropDownItems.Add(tsiCtrl);
                }
            }
        }

        /// <summary>
        /// Keeps only toolbox items that ControlFilteringHelper allows for this host. When none
        /// pass, the whole submenu is left out.
        /// </summary>
        void AddSubMenu(ToolStripMenuItem parentMenu, string menuName, string filename)
        {
            IToolboxService svc = (IToolboxService)host.GetService(typeof(IToolboxService));

            ToolboxItemCollection toolboxItems = svc.GetToolboxItems(menuName);
            List<ToolboxItem> filteredItems = new List<ToolboxItem>();
            foreach (ToolboxItem tbi in toolboxItems)
            {
                if (ControlFilteringHelper.IsControlAllowedInThisContext(tbi.TypeName, host, null).Success)
                {
                    filteredItems.Add(tbi);
                }
            }

            if (filteredItems.Count == 0)
            {
                return;
            }

            ToolStripMenuItem tsi = new ToolStripMenuItem(menuName);
            SetMenuItemImage(tsi, filename);
            parentMenu.DropDownItems.Add(tsi);

            foreach (ToolboxItem tbi in filteredItems)
            {
                ToolStripMenuItem tsiCtrl = CreateControlMenuItem(tbi);
                tsi.DropDownItems.Add(tsiCtrl);
            }
        }

        void OnCopyRepeat(object sender, EventArgs e)
        {
            DuplicateSpecialCommand();
        }

        CopyRepeatForm CreateDuplicateSpecialForm(List<Control> ctrlList)
        {
            // The step offered for each copy is the selection's bounding box size plus one grid
            // cell. A horizontal span of 100 with a grid width of 10 gives an XDirection of 110,
            // so copies sit side by side with one grid cell between them.
            int xmin; int xmax; int ymin; int ymax;

            CalculateControlsBoundingBox(ctrlList, out xmin, out xmax, out ymin, out ymax);

            CopyRepeatForm copyRepeatForm = new CopyRepeatForm();
            copyRepeatForm.XGridSize = gridSize.Width;
            copyRepeatForm.YGridSize = gridSize.Height;
            copyRepeatForm.XDirection = (xmax - xmin + gridSize.Width);
            copyRepeatForm.YDirection = (ymax - ymin + gridSize.Height);

            // AssessReaddressModes sets up the form from the controls being copied before it is
            // returned to the caller.
            AssessReaddressModes(ctrlList, copyRepeatForm);

            return copyRepeatForm;
        }
        #endregion
    }

}
