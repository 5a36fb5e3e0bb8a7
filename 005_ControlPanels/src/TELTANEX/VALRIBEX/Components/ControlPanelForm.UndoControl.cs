/*
 * Gives the control panel designer form undo and redo for creating, deleting and replacing
 * controls. Each undo command serializes the affected controls to an XML string once, then drops
 * its control references, and later rebuilds or destroys controls from that string through the
 * form's designer host. The form is found again by its FormId on every replay, and each replay
 * sets the form's bProcessingUndo flag while it changes the design surface. The file also holds a
 * reflection helper that unhooks a document designer's command handlers, small records for copy,
 * paste and move, a selection summary, and edge and centre helpers used for alignment and spacing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using System.Xml.Linq;
using System.ComponentModel.Design;
using Microsoft.Win32;
using TELTANEX.VALRIBEX.Components.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Graphs;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Caliburn.Micro;
using EventLog;
using Utilities;

namespace TELTANEX.VALRIBEX.Components
{
    #region ControlPanelForm
    /// <summary>
    /// This form will be the replacement for the DualityForms.  Let them manage what is stored within
    /// these windows.
    /// </summary>
    public partial class ControlPanelForm : LegacyScreen, IDesignerPanel, IKeepRibbonLogicElsewhere, IClipboardCommands,
                                     IGroup, IEdit, IDelete, IDuplicate, IClipboardVisual, IOrder,
                                     IEditParameters, IAlign, ISize, ISpace, IReaddress, IThinkICan,
                                     IImportFromClipboard, ILaunch, IHaveSelectedItems, IInsertControls,
                                     IGuardClipboardCommands, IDontKnowMyRemote, IWindowViewModel, IHaveDockingPrecedence, 
                                     IHaveCCPDesignerVisibilityInfo, IDisposable, IMustDieFirst, ICanCloseDuringActivation,
                                     IServiceContainer, ISupportMenu, IUndoControl,
                                     TELTANEX.VALRIBEX.Controls.ISupportLayout<Point>, IHandle<SelectionEvent>, IHavePanelPresets
    {
        private static System.Guid GRIDSIZE_CHILD = new Guid("ecd5eb7f-1cd0-3f82-9997-5e4c9ab9f326");
        private static System.Guid GRIDSIZE = new Guid("c7ec4cac-01e5-3204-8028-d10f31a4bf62");
        private static System.Guid LOCKED = new Guid("d0fa27a4-7cb1-3a01-8f4c-19f4c5252967");

        #region ClearCommandSetWorkaround
        /// <summary>
        /// Reaches into the root document designer of a DesignSurface to remove the status handlers
        /// its command set left in a static table. All access to private fields goes through
        /// reflection.
        /// </summary>
        internal class ClearCommandSetWorkaround
        {
            /// <summary>
            /// Holds the designer's private command set. It stays null when no designer host or
            /// root component was found, and DoClear then does nothing.
            /// </summary>
            object commandSet;

            /// <summary>
            /// Must run while the design surface still has a designer host with a root component.
            /// Otherwise it logs a failure and returns, leaving commandSet unset.
            /// </summary>
            internal ClearCommandSetWorkaround(DesignSurface designSurface)
            {
                IDesignerHost dh = designSurface.GetService(typeof(IDesignerHost)) as IDesignerHost;
                if ((dh == null) || (dh.RootComponent == null))
                {
                    TelnetLog.Fail(
                        string.Format("{0}{1}{2}{3}", "This form no longer has a design surface, ",
                            "but it needs one in order to finish freeing resources.",
                            "  Please find a way to dispose of this form", " before the design surface is gone."));
                    return;
                }

                // Gets the designer of the root component and reads its private "commandSet" field
                // through the reflection helpers below.
                IDesigner cd = dh.GetDesigner(dh.RootComponent);
                System.Windows.Forms.Design.DocumentDesigner dd = cd as System.Windows.Forms.Design.DocumentDesigner;
                commandSet = GetFieldValue(dd, "commandSet");
            }

            /// <summary>
            /// Removes from the static status table every handler key whose Target is the captured
            /// command set. Handlers that belong to other command sets stay in the table.
            /// </summary>
            internal void DoClear()
            {
                if (commandSet == null)
                {
                    return;
                }
                // Resolves the nested CommandSet+CommandSetItem type from the same assembly as the
                // captured command set.
                System.Type t = commandSet.GetType().Assembly.GetType("System.Windows.Forms.Design.CommandSet+CommandSetItem");

                // Reads the table through a null instance because BindingFlags.Static lets
                // GetFieldInfo match a static field.
                System.Collections.Hashtable ht = GetFieldValue(null, "commandStatusHash", t) as System.Collections.Hashtable;

                // Collects the matching keys first and removes them in a second loop, because
                // removing Hashtable keys while the keys are enumerated would invalidate the
                // enumerator.
                List<EventHandler> rmvList = new List<EventHandler>();
                foreach (EventHandler K in ht.Keys)
                {
                    if (K.Target == commandSet)
                    {
                        rmvList.Add(K);
                    }
                }

                foreach (EventHandler K in rmvList)
                {
                    ht.Remove(K);
                }
            }

            /// <summary>
            /// Looks up a non-public instance or static field by name on objType. If it is not
            /// found, it repeats the lookup on each base type, so fields declared in ancestors are
            /// found too. It returns null once it reaches System.Object without a match.
            /// </summary>
            private static FieldInfo GetFieldInfo(object obj, string fieldName, System.Type objType)
            {
                FieldInfo fi = objType.GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy | BindingFlags.GetField);
                if (fi != null)
                {
                    return fi;
                }
                // Stops the recursion at the root of the hierarchy, whose BaseType is null.
                if (objType == typeof(object))
                {
                    return null;
                }
                else
                {
                    return GetFieldInfo(obj, fieldName, objType.BaseType);
                }
            }
            /// <summary>
            /// Starts the field search at the runtime type of obj, so obj must not be null.
            /// </summary>
            private static FieldInfo GetFieldInfo(object obj, string fieldName)
            {
                return GetFieldInfo(obj, fieldName, obj.GetType());
            }
            private static object GetFieldValue(object obj, string fieldName)
            {
                return GetFieldValue(obj, fieldName, obj.GetType());
            }
            /// <summary>
            /// Returns null rather than throwing when no field of that name exists anywhere in the
            /// hierarchy. Callers treat null as "nothing to clear".
            /// </summary>
            private static object GetFieldValue(object obj, string fieldName, System.Type type)
            {
                FieldInfo fi = GetFieldInfo(obj, fieldName, type);
                if (fi == null)
                {
                    return null;
                }
                return fi.GetValue(obj);
            }
            /// <summary>
            /// Does nothing when the named field cannot be found.
            /// </summary>
            private static void SetFieldValue(object obj, string fieldName, object fieldValue, System.Type type)
            {
                FieldInfo fi = GetFieldInfo(obj, fieldName, type);
                if (fi == null)
                {
                    return;
                }
                fi.SetValue(obj, fieldValue);
            }
            private static void SetFieldValue(object obj, string fieldName, object fieldValue)
            {
                SetFieldValue(obj, fieldName, fieldValue, obj.GetType());
            }
        }
        #endregion

        #region UndoControl

        /// <summary>
        /// Shared state for the create and delete undo commands. It snapshots a set of controls as
        /// XML, with their parent and child position, and can later destroy the live controls with
        /// those names or create new ones from the snapshot. After the snapshot is written it keeps
        /// no references to controls.
        /// </summary>
        private class UndoControl
        {
            /// <summary>
            /// Holds the controls to snapshot until the XML is written; it is null afterwards.
            /// CreateControls refills it briefly with the controls it rebuilds.
            /// </summary>
            private List<Control> _ctrls;
            /// <summary>
            /// Holds each serialized control's index among its parent's children, in document
            /// order. CreateControls uses it to put every rebuilt control back at the same child
            /// index.
            /// </summary>
            private List<int> order = new List<int>();
            /// <summary>
            /// Identifies the owning form, which is looked up again on each replay instead of being
            /// held by reference.
            /// </summary>
            private global::Utilities.FormId formId;
            /// <summary>
            /// Holds the XML snapshot read by RemoveControls and CreateControls: a Controls root
            /// with a Count attribute, then for each control a Parent or ParentNull element
            /// followed by its Control or tab page element.
            /// </summary>
            private string xmlCtrls;

            #region Constructor

            /// <summary>
            /// Filters the given controls before taking the snapshot. A control is dropped when its
            /// parent was already accepted earlier in the list; that child is not snapshotted
            /// separately. For example, [panel A, child B of A] keeps only A, while [B, A] keeps
            /// both.
            /// </summary>
            public UndoControl(ControlPanelForm form, List<Control> ctrls)
            {
                formId = form.form.FormId;
                _ctrls = new List<Control>();
                // Becomes false if any control has no parent yet, as happens when a control has
                // just been created and not yet placed.
                bool ReadyToCreate = true;
                foreach (Control ctrl in ctrls)
                {
                    // Parentless controls are always kept, and they delay the snapshot until they
                    // are placed.
                    if (ctrl.Parent == null)
                    {
                        ReadyToCreate = false;
                        _ctrls.Add(ctrl);
                    }
                    else if (ctrl.Parent is CustomControlPanel)
                    {
                        // Controls placed directly on a CustomControlPanel are always kept,
                        // without the duplicate-parent check.
                        _ctrls.Add(ctrl);
                    }
                    else
                    {
                        // Scans only the controls accepted so far, so the result depends on the
                        // order of the input list.
                        bool AddCtrl = true;
                        foreach (Control tmp in _ctrls)
                        {
                            if (ctrl.Parent == tmp)
                            {
                                AddCtrl = false;
                                break;
                            }
                        }
                        if (AddCtrl)
                        {
                            _ctrls.Add(ctrl);
                        }
                    }
                }

                // With any control still unparented, the snapshot is deferred. Every kept control
                // is watched, and WriteData runs on the first ParentChanged after which none is
                // parentless.
                if (!ReadyToCreate)
                {
                    foreach (Control ctrl in _ctrls)
                    {
                        // Each subscription is removed again in CleanoutReferences after
                        // WriteData.
                        ctrl.ParentChanged += new EventHandler(UndoCreateControl_ParentChanged);
                    }
                }
                else
                {
                    WriteData();
                }
            }
            #endregion

            #region Methods
            /// <summary>
            /// Writes xmlCtrls from the current _ctrls and rebuilds order alongside it. Then it
            /// releases the controls, so the command keeps only the XML.
            /// </summary>
            private void WriteData()
            {
                // Starts a fresh order list so it matches this snapshot only.
                order = new List<int>();
                StringBuilder sb = new StringBuilder();
                StringWriter sw = new StringWriter(sb);
                XmlTextWriter XW = new System.Xml.XmlTextWriter(sw);
                XW.Formatting = Formatting.Indented;

                try
                {
                    XW.WriteStartElement("Controls");
                    // Count is the number of kept controls, including any that are not
                    // IXMLSerializableControl and so write no element. The readers stop once that
                    // many have been handled or the document ends.
                    XW.WriteAttributeString("Count", _ctrls.Count.ToString());
                    foreach (Control ctrl in _ctrls)
                    {
                        // Only serializable controls produce entries. The others are skipped and
                        // get no order entry either.
                        if (ctrl is Controls.IXMLSerializableControl)
                        {
                            if (ctrl.Parent != null)
                            {
                                // Records the child index before writing, so order has one entry
                                // per parented, serializable control in the same sequence as the
                                // XML.
                                order.Add(ctrl.Parent.Controls.IndexOf(ctrl));
                                XW.WriteStartElement("Parent");
                                // A child of a tab control must be a TeltaNexTabPage2, because the
                                // control is cast to one here. The page's position among the tab
                                // control's children is stored as TabIndex.
                                if (ctrl.Parent is TeltaNexTabControl2)
                                {
                                    // The cast throws InvalidCastException if the child of the tab
                                    // control is not a TeltaNexTabPage2, and that exception is
                                    // caught and logged below.
                                    TeltaNexTabPage2 tmpCtrl = (TeltaNexTabPage2)ctrl;
                                    TeltaNexTabControl2 tmpTabControl = (TeltaNexTabControl2)tmpCtrl.Parent;
                                    int tabIndex = tmpTabControl.Controls.GetChildIndex(tmpCtrl);
                                    XW.WriteStartElement("ParentTabGroup");
                                    XW.WriteAttributeString("TabIndex", tabIndex.ToString());
                                    XW.WriteAttributeString("ParentID", ((IHProContainer)ctrl.Parent).ParentID.ToString());
                                    XW.WriteEndElement();
                                }
                                else if (ctrl.Parent is IHProContainer)
                                {
                                    XW.WriteStartElement("ParentContainer");
                                    XW.WriteAttributeString("ParentID", ((IHProContainer)ctrl.Parent).ParentID.ToString());
                                    XW.WriteEndElement();
                                }
                                else
                                {
                                    // Controls whose parent is neither a tab control nor an
                                    // IHProContainer are recorded as sitting on the form itself,
                                    // with the marker value "Form".
                                    XW.WriteStartElement("ParentForm");
                                    XW.WriteAttributeString("Parent", "Form");
                                    XW.WriteEndElement();
                                }
                                XW.WriteEndElement();
                            }
                            else
                            {
                                // Marks a control with no parent. The readers do not act on this
                                // element.
                                XW.WriteStartElement("ParentNull");
                                XW.WriteAttributeString("Parent", "");
                                XW.WriteEndElement();
                            }
                            // Tab pages write their own element, which the readers recognise by
                            // the name "TabPage". Every other control is wrapped in a Control
                            // element that must carry Name, Type and Assembly attributes for
                            // CreateControls.
                            if (ctrl is TeltaNexTabPage2)
                            {
                                ((TeltaNexTabPage2)ctrl).ToXml(XW);
                            }
                            else
                            {
                                XW.WriteStartElement("Control");
                                ((IXMLSerializableControl)ctrl).ToXml(XW);
                                XW.WriteEndElement();
                            }
                        }
                    }
                    // Closes the Controls root element.
                    XW.WriteEndElement();
                }
                catch (Exception ex)
                {
                    // On failure the error is logged and the references released. The finally
                    // block still stores whatever XML had been produced.
                    CleanoutReferences();
                    TeltaNexLog.Log((ushort)0, logType.Error, logCategory.Exception, logPriority.High, DateTime.Now,
                                            "UndoControl", ex.ToString());
                }
                finally
                {
                    // Flushing before reading the StringBuilder makes sure buffered output is part
                    // of xmlCtrls.
                    XW.Flush();
                    // Runs in finally, so xmlCtrls is set even when serialization threw partway.
                    xmlCtrls = sb.ToString();
                    XW.Close();
                }

                // Runs after a successful write, so the command holds no live controls between
                // replays.
                CleanoutReferences();
            }

            /// <summary>
            /// Unsubscribes the ParentChanged handler from every kept control, then drops the list.
            /// It is safe to call again because it returns early once _ctrls is null.
            /// </summary>
            private void CleanoutReferences()
            {
                if (_ctrls == null)
                {
                    return;
                }

                foreach (Control ctrl in _ctrls)
                {
                    if (ctrl != null)
                    {
                        ctrl.ParentChanged -= new EventHandler(UndoCreateControl_ParentChanged);
                    }
                }

                // Clearing and nulling the list releases the controls. It also makes any later
                // call return at the null check.
                _ctrls.Clear();
                _ctrls = null;
                return;
            }

            private void UndoCreateControl_ParentChanged(object sender, EventArgs e)
            {
                // Writing is deferred until every control has a parent. Once WriteData runs it
                // unsubscribes every control listened to here and sets _ctrls to null.
                bool AllReady = true;
                foreach (Control ctrl in _ctrls)
                {
                    if (ctrl.Parent == null)
                    {
                        AllReady = false;
                        break;
                    }
                }
                if (AllReady)
                {
                    WriteData();
                }
            }

            /// <summary>
            /// Finds the live controls named in the snapshot and destroys them through the designer
            /// host, with bProcessingUndo set on the form for the whole operation. It then repairs
            /// the selection. Controls are matched by site name among the form's direct children,
            /// or through each container's FindChildControl.
            /// </summary>
            protected void RemoveControls()
            {
                TextReader sr = new StringReader(xmlCtrls);
                XmlTextReader XR = new XmlTextReader(sr);
                XR.WhitespaceHandling = WhitespaceHandling.None;
                // Resolves the form from the stored id at replay time, so the command does not
                // hold a reference to the form.
                ControlPanelForm ControlPanel = ControlPanelForm.LookupControlPanelForm(formId);
                // Is reset at the end of the method, after the controls are destroyed and the
                // selection updated.
                ControlPanel.bProcessingUndo = true;
                XR.Read();
                // Reads Count from the root element and sizes the array from it. For example,
                // Count="3" allows at most three controls to be collected.
                int count = int.Parse(XR.GetAttribute("Count"));
                Control[] c = new Control[count];
                int i = 0;
                // Reads node by node. Parent elements are stepped over, and each Control or
                // TabPage element adds at most one match to the array.
                while (!XR.EOF)
                {
                    // Stops once the array is full, so extra elements after Count matches are
                    // ignored.
                    if (i >= count)
                        break;
                    XR.Read();
                    // Skips Control elements with no name, because a control is found only by its
                    // site name.
                    if (XR.Name == "Control")
                    {
                        string CtrlName = XR.GetAttribute("Name");
                        if ((CtrlName == null) || (CtrlName == ""))
                        {
                            continue;
                        }
                        // Moves the reader to the next Parent element, which is skipped over by
                        // the Parent block below.
                        XR.ReadToNextSibling("Parent");
                        // Checks each top-level control first by its site name, then by asking
                        // containers for a nested child with that name. It keeps the first hit.
                        foreach (Control ctrl in ControlPanel.CustomForm.Controls)
                        {
                            if ((ctrl.Site != null) && (ctrl.Site.Name == CtrlName))
                            {
                                c[i] = ctrl;
                                i++;
                                break;
                            }
                            if (ctrl is IHProContainer)
                            {
                                // A container that returns itself is not taken as a match, so only
                                // a nested child counts from this lookup.
                                Control tmp = ((IHProContainer)ctrl).FindChildControl(CtrlName);
                                if (tmp != null)
                                {
                                    if (tmp != ctrl)
                                    {
                                        c[i] = tmp;
                                        i++;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if (XR.Name == "TabPage")
                    {
                        // Tab pages are searched for only inside containers, because a page always
                        // sits inside a tab control.
                        string CtrlName = XR.GetAttribute("Name");
                        foreach (Control ctrl in ControlPanel.CustomForm.Controls)
                        {
                            if (ctrl is IHProContainer)
                            {
                                Control tmp = ((IHProContainer)ctrl).FindChildControl(CtrlName);
                                if (tmp != null)
                                {
                                    if (tmp != ctrl)
                                    {
                                        // The page is detached from its tab control before it is
                                        // destroyed. The parent is cast to TeltaNexTabControl2, so
                                        // it must be one.
                                        TeltaNexTabControl2 parentCtrl = (TeltaNexTabControl2)tmp.Parent;
                                        parentCtrl.Controls.Remove(tmp);
                                        c[i] = tmp;
                                        i++;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Reads past the Parent wrapper and its single child. The attributes read
                    // there do not affect which controls are destroyed.
                    if (XR.Name == "Parent")
                    {
                        XR.Read();
                        if (XR.Name == "ParentContainer")
                        {
                            string parentID = XR.GetAttribute("ParentID");
                        }
                        else if (XR.Name == "ParentTabGroup")
                        {
                            string parentIDStr = XR.GetAttribute("Parent");
                            if (!string.IsNullOrEmpty(parentIDStr))
                            {
                                string[] parts = parentIDStr.Split(':');
                                string name = parts[0];
                                int index = int.Parse(parts[1]);
                            }
                            else
                            {
                                string parentID = XR.GetAttribute("ParentID");
                                parentIDStr = XR.GetAttribute("TabIndex");
                                if (!string.IsNullOrEmpty(parentIDStr))
                                {
                                    int tabIndex = int.Parse(parentIDStr);
                                }
                            }
                        }
                        XR.Read();
                    }
                }
                // Destruction waits until the reader is closed and every match is collected.
                XR.Close();
                // Destroys only the i controls actually found. Unmatched names leave empty array
                // slots, and those slots are ignored.
                for (int j = 0; j < i; j++)
                {
                    ControlPanel.host.DestroyComponent(c[j]);
                }

                // Replaces the selection after the removal; see UpdateSelectionOnControlRemoval.
                UpdateSelectionOnControlRemoval(ControlPanel);

                ControlPanel.bProcessingUndo = false;
            }

            /// <summary>
            /// Rebuilds the snapshot's controls through the designer host, loads their state from
            /// the XML, places each one under its recorded parent at its recorded child index, and
            /// selects them all. Parent and TabIndex are carried from each Parent element to the
            /// control that follows it.
            /// </summary>
            public void CreateControls()
            {
                TextReader sr = new StringReader(xmlCtrls);
                XmlTextReader XR = new XmlTextReader(sr);
                XR.WhitespaceHandling = WhitespaceHandling.None;
                // Resolves the form by id and sets bProcessingUndo, as RemoveControls does, while
                // the components are created.
                ControlPanelForm ControlPanel = ControlPanelForm.LookupControlPanelForm(formId);
                ControlPanel.bProcessingUndo = true;
                XR.Read();
                int count = int.Parse(XR.GetAttribute("Count"));
                // Reuses _ctrls to collect the created controls for selection. It is nulled again
                // at the end.
                _ctrls = new List<Control>();
                // Holds the most recent parent: a container ParentID string, "Form", or empty
                // before any Parent element has been read. A ParentNull element leaves it and
                // tabIndex unchanged.
                string parent = "";
                int tabIndex = -1;
                int k = 0;
                while (!XR.EOF)
                {
                    XR.Read();
                    // A Parent element sets the placement for the next control. ParentContainer
                    // clears tabIndex to -1, ParentTabGroup sets it from TabIndex, and ParentForm
                    // sets the parent to "Form".
                    if (XR.Name == "Parent")
                    {
                        XR.Read();
                        if (XR.Name == "ParentContainer")
                        {
                            // A ParentID of 7, for example, becomes the string "7", which
                            // AddControlToParent compares against each container's
                            // ParentID.ToString().
                            parent = XR.GetAttribute("ParentID");
                            tabIndex = -1;
                        }
                        else if (XR.Name == "ParentTabGroup")
                        {
                            // int.Parse throws if TabIndex is missing or not a number.
                            string tabIndexStr = XR.GetAttribute("TabIndex");
                            tabIndex = int.Parse(tabIndexStr);
                            parent = XR.GetAttribute("ParentID");
                        }
                        else if (XR.Name == "ParentForm")
                        {
                            parent = "Form";
                            tabIndex = -1;
                        }
                        XR.Read();
                    }
                    else if (XR.Name == "Control")
                    {
                        // Nameless Control elements are skipped and take no order entry.
                        string name = XR.GetAttribute("Name");
                        if ((name == null) || (name == ""))
                        {
                            continue;
                        }
                        string type = XR.GetAttribute("Type");
                        string assy = XR.GetAttribute("Assembly");
                        Control tmpCtrl = null;
                        // Loads the recorded type from the assembly name after passing it through
                        // PublicKeyModifier.NullifyPublicToken.
                        Type t = Assembly.Load(PublicKeyModifier.NullifyPublicToken(assy)).GetType(type);
                        ControlPanel.bProcessingUndo = true;
                        // Creates the component through the designer host, so it gets a site on
                        // the design surface.
                        tmpCtrl = (Control)ControlPanel.host.CreateComponent(t);
                        // Restores the recorded name when the host picked a different site name.
                        // RemoveControls matches controls by Site.Name, so a later undo of this
                        // step relies on the two names agreeing.
                        if (tmpCtrl.Site.Name != name)
                        {
                            tmpCtrl.Name = name;
                            tmpCtrl.Site.Name = name;
                        }
                        // IHProSVControl instances load their XML state before Attach is called.
                        if (tmpCtrl is IHProSVControl)
                        {
                            IHProSVControl tmpSV = (IHProSVControl)tmpCtrl;
                            if (tmpCtrl is IXMLSerializableControl)
                            {
                                ((IXMLSerializableControl)tmpCtrl).FromXml(XR);
                            }
                            // Attach runs after FromXml.
                            tmpSV.Attach();
                        }
                        else if (tmpCtrl is IHProContainer)
                        {
                            IHProContainer container = (IHProContainer)tmpCtrl;
                            if (tmpCtrl is IXMLSerializableControl)
                            {
                                ((IXMLSerializableControl)tmpCtrl).FromXml(XR);
                            }
                        }
                        else if (tmpCtrl is IXMLSerializableControl)
                        {
                            ((IXMLSerializableControl)tmpCtrl).FromXml(XR);
                        }
                        // Shows the control before it is added to its parent.
                        tmpCtrl.Show();
                        // k counts only the created controls, so order[k] gives the child index
                        // saved for the k-th parented control in the snapshot.
                        AddControlToParent(ControlPanel, parent, tmpCtrl, tabIndex, order[k]);

                        // Controls that implement IDrawFastControl are invalidated with
                        // InvalidateEx once placed, so they repaint.
                        IDrawFastControl tmp = tmpCtrl as IDrawFastControl;
                        if (tmp != null)
                        {
                            tmp.InvalidateEx();
                        }

                        _ctrls.Add(tmpCtrl);
                        k++;
                    }
                    else if (XR.Name == "TabPage")
                    {
                        // Tab pages are always created as TeltaNexTabPage2 and load their own
                        // state from the reader.
                        TeltaNexTabPage2 PageCtrl = (TeltaNexTabPage2)ControlPanel.host.CreateComponent(typeof(TeltaNexTabPage2));
                        PageCtrl.FromXml(XR);
                        // A page is placed and selected only when a parent is known. Otherwise the
                        // created page is left unplaced and k does not advance.
                        if (parent != "")
                        {
                            PageCtrl.Show();
                            AddControlToParent(ControlPanel, parent, PageCtrl, tabIndex, order[k]);
                            _ctrls.Add(PageCtrl);
                            k++;
                        }
                    }
                }
                XR.Close();
                // The flag is cleared before the selection is set, so the selection change is
                // handled as a normal change.
                ControlPanel.bProcessingUndo = false;
                // Selects exactly the controls rebuilt by this replay, replacing any earlier
                // selection.
                ISelectionService isv = (ISelectionService)ControlPanel.host.GetService(typeof(ISelectionService));
                isv.SetSelectedComponents(_ctrls.ToArray(), SelectionTypes.Replace);
                // Releases the rebuilt controls again, so the command goes back to holding only
                // XML.
                _ctrls.Clear();
                _ctrls = null;
            }

            /// <summary>
            /// After controls are destroyed, drops the form itself from the current selection and
            /// selects the remaining items. If nothing else was selected, it selects the form's
            /// first control. When the form has no controls left, or there is no selection array,
            /// the selection is not touched.
            /// </summary>
            private void UpdateSelectionOnControlRemoval(ControlPanelForm thisForm)
            {
                if (thisForm.CustomForm.Controls.Count > 0)
                {
                    object[] originalSelectionArray = thisForm.GetSelectionArray();
                    if (originalSelectionArray != null)
                    {
                        var selectionList = new List<object>();
                        foreach (object obj in originalSelectionArray)
                        {
                            // Filters out the form itself, so removing controls does not leave the
                            // form as a selected item.
                            if (!obj.Equals(thisForm.CustomForm))
                                selectionList.Add(obj);
                        }
                        // Falls back to the first remaining control, so the selection is never
                        // empty while controls exist.
                        if (selectionList.Count == 0)
                        {
                            selectionList.Add(thisForm.CustomForm.Controls[0]);
                        }
                        ISelectionService iss = (ISelectionService)thisForm.Host.GetService(typeof(ISelectionService));
                        iss.SetSelectedComponents(selectionList.ToArray(), SelectionTypes.Replace);
                    }
                }
            }

            /// <summary>
            /// Places ctrl under the parent described by parentStr. "Form" means the form itself.
            /// Any other value is the ParentID of a top-level container, or of a container nested
            /// inside one. If no container matches, the control is not added anywhere.
            /// </summary>
            private void AddControlToParent(ControlPanelForm thisForm, string parentStr, Control ctrl, int tabIdx, int index)
            {
                // On the form, the saved child index is applied right after the add, which
                // restores z-order.
                if (!String.IsNullOrEmpty(parentStr) && parentStr.Equals("Form"))
                {
                    thisForm.CustomForm.Controls.Add(ctrl);
                    thisForm.CustomForm.Controls.SetChildIndex(ctrl, index);
                    return;
                }

                // Only top-level IHProContainer children are checked directly. Deeper containers
                // are reached through FindChildContainer.
                foreach (Control c in thisForm.CustomForm.Controls)
                {
                    if (c is IHProContainer)
                    {
                        IHProContainer tmpContainer = (IHProContainer)c;
                        // Compares the string form of ParentID, which is how WriteData stored it.
                        if (parentStr.Equals(tmpContainer.ParentID.ToString()))
                        {
                            if (c is TeltaNexTabControl2)
                            {
                                TeltaNexTabControl2 tmpTab = (TeltaNexTabControl2)c;
                                if (ctrl is TeltaNexTabPage2)
                                {
                                    TeltaNexTabPage2 PageCtrl = (TeltaNexTabPage2)ctrl;
                                    PageCtrl.Width = tmpTab.Width;
                                    PageCtrl.Height = tmpTab.Height;
                                    // Inserts the page at its old position when that position
                                    // exists and appends otherwise. For example, with 3 pages and
                                    // tabIdx 5 the page is appended as the fourth.
                                    if (tmpTab.TabPages.Count > tabIdx)
                                    {
                                        tmpTab.TabPages.Insert(tabIdx, PageCtrl);
                                    }
                                    else
                                    {
                                        tmpTab.Controls.Add(PageCtrl);
                                    }
                                }
                                else
                                {
                                    // A non-page control in a tab control goes onto the page at
                                    // tabIdx, which must exist.
                                    TeltaNexTabPage2 PageCtrl = (TeltaNexTabPage2)tmpTab.Controls[tabIdx];
                                    PageCtrl.Controls.Add(ctrl);
                                }
                            }
                            else
                            {
                                // For other containers, the saved child index is applied after the
                                // add.
                                c.Controls.Add(ctrl);
                                c.Controls.SetChildIndex(ctrl, index);
                            }
                            break;
                        }
                        else
                        {
                            // When the top-level container is not the target, asks it for a nested
                            // container with that ParentID. The search ends at the first container
                            // that finds one.
                            IHProContainer tmpChild = tmpContainer.FindChildContainer(parentStr);
                            if (tmpChild != null)
                            {
                                // Nested tab controls check for TabControl but cast to
                                // TeltaNexTabControl2. Insert in this branch has no range check.
                                if (tmpChild is TabControl)
                                {
                                    TeltaNexTabControl2 tmpTab = (TeltaNexTabControl2)tmpChild;
                                    if (ctrl is TeltaNexTabPage2)
                                    {
                                        TeltaNexTabPage2 PageCtrl = (TeltaNexTabPage2)ctrl;
                                        PageCtrl.Width = tmpTab.Width;
                                        PageCtrl.Height = tmpTab.Height;
                                        tmpTab.TabPages.Insert(tabIdx, PageCtrl);
                                    }
                                    else
                                    {
                                        TeltaNexTabPage2 PageCtrl = (TeltaNexTabPage2)tmpTab.Controls[tabIdx];
                                        PageCtrl.Controls.Add(ctrl);
                                    }
                                }
                                else
                                {
                                    // Nested non-tab containers get the control without the saved
                                    // child index.
                                    tmpChild.Controls.Add(ctrl);
                                }
                                break;
                            }
                        }
                    }
                }
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Undo command for newly created controls. Execute rebuilds them from the snapshot, and
        /// Unexecute destroys them. Both are wrapped in the form's PreUndoProcessing and
        /// PostUndoProcessing.
        /// </summary>
        private class UndoCreateControl : UndoControl, ICommand
        {
            /// <summary>
            /// Keeps its own copy of the form id because the base class field is private.
            /// </summary>
            private FormId _formId;


            public UndoCreateControl(ControlPanelForm form, List<Control> ctrls)
                : base(form, ctrls)
            {
                _formId = form.form.FormId;
            }

            /// <summary>
            /// Looks up the form by id, then calls RemoveControls between PreUndoProcessing and
            /// PostUndoProcessing. It always returns true.
            /// </summary>
            public bool Unexecute()
            {
                ControlPanelForm form = ControlPanelForm.LookupControlPanelForm(_formId);
                form.PreUndoProcessing();
                RemoveControls();
                form.PostUndoProcessing();
                return true;
            }

            /// <summary>
            /// Recreates the controls from the snapshot taken when the command was built, using the
            /// same pre and post calls. It always returns true.
            /// </summary>
            public bool Execute()
            {
                ControlPanelForm form = ControlPanelForm.LookupControlPanelForm(_formId);
                form.PreUndoProcessing();
                CreateControls();
                form.PostUndoProcessing();
                return true;
            }
        }

        /// <summary>
        /// Undo command for deleted controls, the mirror of UndoCreateControl. Execute destroys the
        /// controls again, and Unexecute rebuilds them from the snapshot.
        /// </summary>
        private class UndoDeleteControl : UndoControl, ICommand
        {
            private FormId _formId;


            public UndoDeleteControl(ControlPanelForm form, List<Control> ctrls)
                : base(form, ctrls)
            {
                _formId = form.form.FormId;
            }

            /// <summary>
            /// Rebuilds the deleted controls, wrapped in the form's pre and post undo calls.
            /// </summary>
            public bool Unexecute()
            {
                ControlPanelForm form = ControlPanelForm.LookupControlPanelForm(_formId);
                form.PreUndoProcessing();
                CreateControls();
                form.PostUndoProcessing();
                return true;
            }

            /// <summary>
            /// Destroys the controls again, wrapped in the same pre and post calls.
            /// </summary>
            public bool Execute()
            {
                ControlPanelForm form = ControlPanelForm.LookupControlPanelForm(_formId);
                form.PreUndoProcessing();
                RemoveControls();
                form.PostUndoProcessing();
                return true;
            }
        }

        /// <summary>
        /// Undo command for replacing one set of controls with another. It combines a create
        /// command for the new controls and a delete command for the old ones.
        /// </summary>
        private class UndoMorphControl : ICommand
        {
            private UndoCreateControl _undoCreate;
            private UndoDeleteControl _undoDelete;

            /// <summary>
            /// Snapshots the new controls first, then the old ones. Each snapshot is taken right
            /// away unless a control in that set has no parent yet.
            /// </summary>
            public UndoMorphControl(ControlPanelForm form, List<Control> oldCtrls, List<Control> newCtrls)
            {
                _undoCreate = new UndoCreateControl(form, newCtrls);
                _undoDelete = new UndoDeleteControl(form, oldCtrls);
            }

            /// <summary>
            /// Removes the new controls before rebuilding the old ones. This is the reverse of
            /// Execute.
            /// </summary>
            public bool Unexecute()
            {
                _undoCreate.Unexecute();
                _undoDelete.Unexecute();
                return true;
            }

            /// <summary>
            /// Deletes the old controls before creating the new ones.
            /// </summary>
            public bool Execute()
            {
                _undoDelete.Execute();
                _undoCreate.Execute();
                return true;
            }
        }


        #region Copy/Paste Support
        private static readonly int SPACING_DEFAULT = 10;

        /// <summary>
        /// Stores full type names from ToString, so any check against this list has to compare
        /// type-name strings.
        /// </summary>
        private static List<string> restrictedPasteAsTypes = new List<string>() {typeof(TELTANEX.VALRIBEX.Controls.TeltaNexDeviceFrame).ToString(),    // Not Created, Copied and Pasted as a frame.
                                                                                  typeof(TELTANEX.VALRIBEX.Controls.TeltaNexPanel).ToString(),          // Not Created, Copied and Pasted as a Panel.
                                                                                  typeof(TELTANEX.VALRIBEX.Graphs.TeltaNexWidgetPanel).ToString(),      // Not Created, Copied and Pasted as a Graph.
                                                                                  typeof(TELTANEX.VALRIBEX.Controls.TeltaNexTabControl2).ToString()     // Not Created, Copied and Pasted as a TabPage.
                                                                                };

        // Data for moving groups of control, so undo/redo works properly.
        private static List<MoveData> moveTransactionData = null;

        // Used only by Copy and Paste 
        private class MoveData
        {
            /// <summary>
            /// Records a control by its name and type only, not by reference.
            /// </summary>
            public string CtrlName;
            public Type CtrlType;
        }

        /// <summary>
        /// Tracks a control's parent before and after a move.
        /// </summary>
        private class ControlParentHistory
        {
            public Control oldParent;   // control may or may not have an original parent
            public Control currentParent;  // control will always have some sort of current parent

            /// <summary>
            /// Starts with both fields equal. Before a change, oldParent and currentParent point to
            /// the same control.
            /// </summary>
            public ControlParentHistory(Control parent)
            {
                currentParent = parent;
                oldParent = parent;
            }
        }
        #endregion

        private partial class SelectionInfo
        {
            /// <summary>
            /// Holds the root design surface. The constructor sets only this field, so every flag
            /// starts false and the count starts at zero.
            /// </summary>
            DesignSurface _rootDS;
            int _selectionCount;
            bool _hasCCPanel;
            bool _hasControl;
            bool _hasSVControl;
            bool _hasAttachedControl;
            bool _hasNonCopyPasteControl;
            bool _hasGraphCollaboration;
            bool _hasContainer;
            bool _hasAPS;
            bool _hasLinkableSelection;
            bool _deletableControl;

            public SelectionInfo(DesignSurface rootDS)
            {
                _rootDS = rootDS;
            }

            public int SelectionCount
            {
                get
                {
                    return _selectionCount;
                }
            }

            public bool HasCCPanel
            {
                get
                {
                    return _hasCCPanel;
                }
            }

            public bool HasControl
            {
                get
                {
                    return _hasControl;
                }
            }

            public bool HasSVControl
            {
                get
                {
                    return _hasSVControl;
                }
            }

            public bool HasAttachedControls
            {
                get
                {
                    return _hasAttachedControl;
                }
            }

            public bool HasNonCopyPasteControl
            {
                get
                {
                    return _hasNonCopyPasteControl;
                }
            }

            public bool DeletableControl
            {
                get
                {
                    return _deletableControl;
                }
            }

            public bool HasGraphCollaboration
            {
                get
                {
                    return _hasGraphCollaboration;
                }
            }

            public bool HasContainer
            {
                get
                {
                    return _hasContainer;
                }
            }

            public bool HasAPS
            {
                get
                {
                    return _hasAPS;
                }
            }

            public bool HasLinkableSelection
            {
                get
                {
                    return _hasLinkableSelection;
                }
            }
        }

        #region ISupportLayout
        /// <summary>
        /// Measures the horizontal gap between the right edge of element and the left edge of
        /// nextElement. For example, X=10 with Width=30, followed by X=50, gives 10. A negative
        /// result means the two overlap.
        /// </summary>
        private static double LeftMost(IAlignable<Point> element, IAlignable<Point> nextElement)
        {
            double desiredOrder = nextElement.Location.X - (element.Location.X + element.Width);
            return desiredOrder;
        }
        /// <summary>
        /// Returns the left edge as a sort key. Like the other single-argument helpers, it converts
        /// through float before widening to double.
        /// </summary>
        private static double LeftMost(IAlignable<Point> element)
        {
            return (float)(element.Location.X);
        }

        /// <summary>
        /// Measures the vertical gap between the bottom of element and the top of nextElement. For
        /// example, Y=5 with Height=20, followed by Y=40, gives 15.
        /// </summary>
        private static double TopMost(IAlignable<Point> element, IAlignable<Point> nextElement)
        {
            double desiredOrder = nextElement.Location.Y - (element.Location.Y + element.Height);
            return desiredOrder;
        }
        private static double TopMost(IAlignable<Point> element)
        {
            return (float)(element.Location.Y);
        }

        /// <summary>
        /// Returns the left edge, which is used as an alignment line.
        /// </summary>
        static double Left(IAlignable<Point> element)
        {
            return (float)(element.Location.X);
        }

        /// <summary>
        /// Computes the horizontal centre. For example, X=10 with Width=30 gives 25.
        /// </summary>
        static double CenterX(IAlignable<Point> element)
        {
            return (float)(element.Location.X + element.Width / 2);
        }

        /// <summary>
        /// Computes the right edge as X plus Width. For example, X=10 with Width=30 gives 40.
        /// </summary>
        static double Right(IAlignable<Point> element)
        {
            return (float)(element.Location.X + element.Width);
        }
        static double Top(IAlignable<Point> element)
        {
            return (float)(element.Location.Y);
        }

        /// <summary>
        /// Computes the vertical centre. For example, Y=5 with Height=20 gives 15.
        /// </summary>
        static double CenterY(IAlignable<Point> element)
        {
            return (float)(element.Location.Y + element.Height / 2);
        }

        /// <summary>
        /// Computes the bottom edge as Y plus Height. For example, Y=5 with Height=20 gives 25.
        /// </summary>
        static double Bottom(IAlignable<Point> element)
        {
            return (float)(element.Location.Y + element.Height);
        }
        #endregion
    }
    #endregion
}
