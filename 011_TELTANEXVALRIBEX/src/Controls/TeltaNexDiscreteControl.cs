/*
 * Abstract base for controls that show a state variable as a choice from a list of value/label
 * pairs. The list in use comes from a user list when one is set, is not empty and is not the
 * shared empty-list sentinel; otherwise it comes from the primary state variable's own list.
 * LoadList makes that choice and then has the subclass repopulate its display through
 * RefreshCtrlList. Incoming value changes are matched to a list index by comparing unit-formatted
 * strings, and a user pick writes the chosen Value back through SVString and raises ValueChanged.
 * ReadComplexProperties and WriteComplexProperties save the list choice in XML as an SV-list
 * marker, an empty-list marker or an explicit UserList.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml;
using Foundation;
using Foundation.Attributes;
using TELTANEX.VALRIBEX.Storage;
using Control = System.Windows.Forms.Control;
using StringFormat = System.Drawing.StringFormat;
using Utilities;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;

namespace TELTANEX.VALRIBEX.Controls
{
    public abstract class TeltaNexDiscreteControl : TeltaNexSVControl
    {
        /// <summary>
        /// Shared sentinel that is compared by reference, not by content: LoadList treats it as "no
        /// user list", WriteComplexProperties writes it as EmptyUserList, and reading EmptyUserList
        /// yields this same array.
        /// </summary>
        protected static readonly DiscreteItem[] m_emptyList = new DiscreteItem[2]
        {
            new DiscreteItem ("Empty Item", Double.NegativeInfinity.ToString()),
            new DiscreteItem ("Empty Item", Double.PositiveInfinity.ToString()),
        };

        /// <summary>
        /// FindStateIndex also returns -1 when nothing matches, so a cache reset to this value only
        /// produces an update once some list entry matches.
        /// </summary>
        protected const float m_stateCacheUnused = -1;

        protected DiscreteItem[] m_svList;     // list of items from SV
        protected DiscreteItem[] m_useList;    // current list used to populate CMB
        protected DiscreteItem[] m_userList;   // list entered from text content of SVN tag
        /// <summary>
        /// Set while SelectedIndex is assigned from an incoming value change, so SelectChanged
        /// ignores the selection event that this assignment raises.
        /// </summary>
        protected bool m_updateLock;

        /// <remarks>abstract property because setter must defined in local class</remarks>
        [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
        [Browsable (false)]
        public abstract int SelectedIndex { get; set; }

        /// <remarks>abstract property because SelectedIndex must defined in local class</remarks>
        [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
        [Browsable (false)]
        public abstract int CtrlItemCount { get; }

        /// <summary>
        /// Implemented by the subclass to rebuild its visible items from m_useList.
        /// </summary>
        protected abstract void RefreshCtrlList();

        [Category ("\t\t\t\t\t\tParameters")]
        [Description ("The list of values and associated list entries.")]
        [TypeConverter (typeof (ValueArrayCountConverter))]
        [DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
        [PropertyOrder (200)]
        [DisplayName ("ValueArray")]
        public virtual DiscreteItem[] ValueArray 
        {
            get { return m_useList; }
            // The assigned array becomes both the user list and the list in use; LoadList then
            // falls back to the SV list if it is null, has no entries or is m_emptyList.
            set
            {
                m_userList = value;
                m_useList = m_userList;
                // When Label equals Value, both are localized and kept equal, so
                // WriteComplexProperties still takes its identical-value branch; otherwise only
                // Value is localized and Label is left as entered.
                if (NeedsLocalization && m_useList != null)
                {
                    foreach (var item in m_useList)
                    {
                        // Value is also the display string; localize both
                        if (item.Label != null && item.Label == item.Value)
                        {
                            item.Label = FormatInCurrentLocale( item.Label );
                            item.Value = item.Label;
                        }
                        else
                        {
                            if (item.Value != null)  
                                item.Value = FormatInCurrentLocale( item.Value );
                        }
                    }
                }
                LoadList();
                InvalidateEx(); // Force UI to update the combo in the QC
            }
        }

        [Category ("\t\t\t\t\t\tParameters")]
        [Description ("The list of values and associated list entries.")]
        [TypeConverter (typeof (ThisDiscreteObjectCountConverter))]
        [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
        [PropertyOrder (210)]
        [IosFriendly]
        [DisplayName ("Values List")]
        [Editor ("TELTANEX.VALRIBEX.Controls.DiscreteEditor", typeof (UITypeEditor))]
        public TeltaNexDiscreteControl ThisDiscreteObject
        {
            get
            {
                // Returns the control itself so the designer editor can work on the whole control;
                // the setter ignores the assigned value and only repaints.
                return this;
            }
            set
            {
                InvalidateEx(); // Force UI to update the combo in the QC
            }
        }

        /// <summary>
        /// List the properties that should not be editable by the user,
        /// but should be seen by the user.
        /// </summary>
        public override ArrayList HiddenProperties
        {
            get
            {
                var hl = base.HiddenProperties;
                hl.Add ("ValueArray");
                return hl;
            }
        }

        /// <summary>
        /// List of properties that should never be editable by the user, and subclasses opt to "hide" for the manufacturer, too.
        /// </summary>
        public override ArrayList FactoryHiddenProperties
        {
            get
            {
                var hl = base.FactoryHiddenProperties;
                hl.Add ("ThisDiscreteObject");
                return hl;
            }
        }

        /// <summary>
        /// Called after this control has been attached and activated by the QuickController.
        /// </summary>
        public override void Attached()
        {
            // Resets every cache to the unused marker so the next value notification is compared
            // against that marker instead of a stale index.
            foreach (StateVariableItem svi in _StateVariableItems)  // we should only have one...
            {
                svi.stateCache = StateCacheUnused;  // force a mismatch
            }
            base.Attached();
        }

        public override void StateVariableAccessChanged()
        {
            base.StateVariableAccessChanged();

            LoadList();
        }

        public override void StateVariableValueChanged(Storage.Object obj, UInt16 svid)
        {
            // Only items whose object and SV id match the notification are examined, and only the
            // first item drives SelectedIndex; any other item just updates its cache and requests
            // a repaint.
            if (IsReadable)
            {
                var updated = false;
                for (var i = 0; i < _StateVariableItems.Count; ++i)
                {
                    var svi = _StateVariableItems[i];
                    if (svi != null && svi.OBJ == obj && svi.svID == svid && svi.SV != null)
                    {
                        var currentState = FindStateIndex (svi);
                        if (currentState != svi.stateCache)
                        {
                            svi.stateCache = currentState;
                            if (i == 0)
                            {
                                m_updateLock = true;  // Keep a mousewheel action from generating events
                                SelectedIndex = currentState;  // also updates checkstack
                                m_updateLock = false;
                            }
                            updated = true;
                        }
                    }
                }
                if (updated)
                    InvalidateEx();  // Force UI to update the combo in the QC
            }

            base.StateVariableValueChanged(obj, svid);
        }

        /// <summary>
        /// Returns the index of the list entry whose validated unit string equals the SV's current
        /// unit string. There is no break, so the last match wins: for entries "1 V", "2 V", "1 V"
        /// and a current "1 V" the result is 2. Entries that throw during validation are skipped,
        /// and the result is -1 when nothing matches or the list is null or empty.
        /// </summary>
        protected int FindStateIndex (StateVariableItem svi)
        {
            var currentState = -1;
            var sv = svi.SV;

            var valueUnits = GetSVUnits(sv);
            var svUnitsString = sv.GetUnitString (valueUnits, Format, DisplayUnits);

            if (m_useList != null && m_useList.Length > 0)
            {
                for (var i = 0; i < m_useList.Length; ++i)
                {
                    try {
                        var listUnitsString = sv.ValidateUnitString (m_useList[i].Value, valueUnits, Format);
                        if (listUnitsString == svUnitsString)
                        {
                            currentState = i;
                        }
                    } catch (Exception) {
                        // this is expected. Stray list entries can fail.
                    }
                }
            }

            return currentState;
        }

        protected override void ValueUnitChanged()
        {
            base.ValueUnitChanged();

            var primarySv = GetPrimarySV();
            // Without a list in use or a primary SV there is nothing to convert.
            if (m_useList == null || primarySv == null) return;

            var svUnit = GetSVUnits (primarySv);

            // User changed SV unit. Update the user list for new unit
            foreach (var item in m_useList)
            {
                // Converts each Value in place on the shared DiscreteItem objects, so any other
                // array holding the same items also sees the new units.
                item.Value = primarySv.ConvertUnitStringTo (item.Value, svUnit, Format);
            }

            // From now on the user list references the converted array, so a later LoadList keeps
            // it instead of reloading from the SV.
            m_userList = m_useList;
            RefreshCtrlList();
        }

        public override void Detach()
        {
            base.Detach();
            // Restores the user list; LoadList reloads from the SV if that list is null, empty or
            // the sentinel.
            m_useList = m_userList;
            LoadList();
        }

        [Browsable (false)]
        protected override float StateCacheUnused { get { return m_stateCacheUnused; } }

        public override void SetupContextMenu()
        {
            // add additional context menu items for this object
            if (IsWriteable)
            {
                // The mixed-state entry is added only for writeable controls with several
                // parameters, and it goes in before the base class adds its own items.
                if (HasMultipleParameters)
                {
                    var cellMenuItem = new ToolStripMenuItem
                    {
                        Text = "Mixed State Editor"
                    };

                    cellMenuItem.Click += MixedStateEditor;
                    _contexMenuStrip.Items.Add(cellMenuItem);
                }
            }

            base.SetupContextMenu();
        }

        private void MixedStateEditor(object sender, EventArgs e)
        {
            // Opens the multi-value editor as a modal dialog over this control's state variables
            // and disposes it once the dialog closes.
            var p = new PopupMVSliders
                {
                    StateVariableItems = StateVariableItems,
                    CallingControl = this,
                    ControlPreferrence = PreferredControl.COMBO
                };

            p.Generate();
            p.ShowDialog();
            p.Dispose();
        }

        protected void LoadList()
        {
            // The sentinel check is by reference, so another empty-looking array is still used as
            // a user list.
            if (m_userList != null && m_userList.Length > 0 && m_userList != m_emptyList)  // if user list empty, always load from SV
            {
                m_useList = m_userList;
            }
            else
            {
                var primarySv = GetPrimarySV();
                if (primarySv != null)
                {
                    var SVList = primarySv.GetList();
                    if (SVList != null)
                    {
                        var listLen = SVList.Length;
                        // The SV entries are copied into new DiscreteItem objects, so later
                        // in-place unit conversion changes these copies and not the SV's own list.
                        m_svList = new DiscreteItem[listLen];
                        for (var i = 0; i < listLen; i++)
                        {
                            // in SV list, "Value" is the unit value and "Label" is the display string.
                            // But it doesn't matter, as we will extract the appropriate string before comparing values.
                            m_svList[i] = new DiscreteItem (SVList[i].Label, SVList[i].UnitString);
                        }
                        m_useList = m_svList;
                    }
                }
            }
            // Runs in every branch; when neither a user list nor an SV list is available,
            // m_useList stays unchanged and is shown again.
            RefreshCtrlList();
        }

        /// <summary>Called after the user's pick was written to the parameter; a drop-down list shares its combo's.</summary>
        public EventHandler ValueChanged;

        /// <summary>
        /// Selection handler for the subclass's control; it is ignored when the control is
        /// read-only or while m_updateLock is set.
        /// </summary>
        protected void SelectChanged(object sender, EventArgs e)
        {
            if (IsWriteable && !m_updateLock)
            {
                var currentIndex = SelectedIndex;
                // Proceeds only for a selected index that lies within m_useList.
                if (currentIndex >= 0 && m_useList != null && m_useList.Length > currentIndex)
                {
                    // we are changing state. Invalidate states cache on all state variables to force an updating
                    if (_StateVariableItems != null && _StateVariableItems.Count > 0)
                    {
                        foreach (var svi in _StateVariableItems)  // we should only have one...
                        {
                            // Resets the caches so the value echoed back after this write is
                            // compared against the marker rather than the old index.
                            svi.stateCache = StateCacheUnused;  // force a mismatch
                        }
                    }

                    // Writes the entry's Value, not its Label, to the parameter.
                    SVString = m_useList[currentIndex].Value;
                    if (ValueChanged != null)
                        ValueChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Read control-specific information from an SVN
        /// </summary>
        public override void ReadComplexProperties(XmlTextReader r, string tag)
        {
            // An empty tag is handled like this class's own tag. The reader then advances until
            // the end of ComplexProperties, a self-closing UserList or an SVListOverride.
            if (tag == "TeltaNexDiscreteControl" || tag == "")
            {
                var listLen = 0;
                var len = -1;
                DiscreteItem[] userList = null;
                
                while (r.Read())
                {
                    if (r.NodeType == XmlNodeType.Element && r.Name == "SVListOverride")
                    {
                        // Moves onto the marker's text; if that is not already the end element,
                        // one more Read reaches it.
                        r.Read(); // e0,text
                        if (r.NodeType != XmlNodeType.EndElement)
                            r.Read(); // e0
                        // Returns without assigning ValueArray, so the list stays as it is
                        // (normally loaded from the SV).
                        return;
                    }
                    // A self-closing UserList ends the loop; unless EmptyUserList came first,
                    // userList stays null and ValueArray falls back to the SV list.
                    if (r.Name == "UserList" && r.IsEmptyElement)
                        break;
                    if (r.NodeType == XmlNodeType.Element)
                    {
                        switch (r.Name)
                        {
                            case "EmptyUserList":
                                userList = m_emptyList;
                                break;
                            case "UserList":
                                // The Length attribute sizes the array, and entries fill it in
                                // document order because len starts at -1 and is pre-incremented.
                                int.TryParse (r.GetAttribute ("Length"), out listLen);
                                userList = new DiscreteItem[listLen];
                                break;
                            // StringList and StringItem entries are both accepted; they differ
                            // only in the attribute that holds the value.
                            case "StringList":
                                userList[++len] = new DiscreteItem();
                                userList[len].Value = r.GetAttribute ("Value");
                                userList[len].Label = r.GetAttribute ("Label");
                                break;
                            case "StringItem":
                                userList[++len] = new DiscreteItem();
                                userList[len].Value = r.GetAttribute ("String");
                                userList[len].Label = r.GetAttribute ("Label");
                                break;
                        }
                    }
                    // Stops at the end of the ComplexProperties element; the collected list,
                    // possibly null, is then assigned through ValueArray, which localizes it and
                    // calls LoadList.
                    if (r.NodeType == XmlNodeType.EndElement && r.Name == "ComplexProperties")
                        break;
                }

                // This calls a factory accessor (setter) vice base.ReadComplexProperties
                ValueArray = userList;
            }
            else
                base.ReadComplexProperties(r, tag);
        }

        ///<summary>
        /// Write control-specific information to an SVN
        ///</summary>
        public override void WriteComplexProperties(XmlTextWriter w)
        {
            // Nothing is written for a null or empty list, but the base class still writes its own
            // properties.
            if (m_useList != null && m_useList.Length > 0)
            {
                var localValue = String.Empty;

                w.WriteStartElement ("ComplexProperties");
                w.WriteAttributeString ("Tag", "TeltaNexDiscreteControl");

                // When the SV list is in use, only the marker is saved and the entries are rebuilt
                // from the SV on load.
                if (m_svList == m_useList && m_svList != null && m_svList.Length > 0)
                {
                    w.WriteElementString ("SVListOverride", "true");
                }
                else if (m_useList == m_emptyList)
                {
                    w.WriteStartElement ("EmptyUserList");
                    w.WriteEndElement();
                }
                else if (m_userList == m_useList && m_userList != null && m_userList.Length > 0)
                {
                    // The Length attribute lets the reader allocate the array before reading any
                    // entries.
                    w.WriteStartElement ("UserList");
                    w.WriteAttributeString ("Length", m_userList.Length.ToString());

                    foreach (var item in m_userList)
                    {
                        // was <StringItem String= Label= />
                        w.WriteStartElement ("StringList");
                        // Identical value and label are both written as the localized value, so
                        // they still match when read back; otherwise only Value is localized.
                        if (item.Value == item.Label)
                        {
                           localValue = FormatInCurrentLocale(item.Value);

                            // don't bother with separate label if value and label were identical.
                            w.WriteAttributeString ("Value", localValue);
                            w.WriteAttributeString ("Label", localValue);
                        }
                        else
                        {
                            w.WriteAttributeString ("Value", FormatInCurrentLocale(item.Value));
                            w.WriteAttributeString ("Label", item.Label);
                        }
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }

                // Closes the ComplexProperties element opened above.
                w.WriteEndElement();
            }
            // Runs whether or not this class wrote anything.
            base.WriteComplexProperties (w);
        }
    }
}
