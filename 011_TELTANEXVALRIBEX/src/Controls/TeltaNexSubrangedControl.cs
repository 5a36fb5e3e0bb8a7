/*
 * Adds to a state-variable control a user-adjustable minimum/maximum sub-range, with nudge
 * buttons, arrow keys and the mouse wheel stepping the value inside that range. Limits are entered
 * as unit strings through SVMax/SVMin, checked against each other and the primary state variable,
 * and then resolved by StateVariableMinMaxChanged into unit values, absolute positions and
 * normalized strings. The control's relative position is the primary variable's absolute position
 * rescaled into the m_MinPos..m_MaxPos window by UnitPosToRelativePos and RelativePosToUnitPos.
 * StateVariableValueChanged caches that relative position per item and repaints only when it
 * moves. Attached resolves both limits and resets the caches, and Detach clears the stored limits.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Foundation;
using Foundation.Attributes;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using Utilities;
using EventLog;
using Math = System.Math;

namespace TELTANEX.VALRIBEX.Controls
{
    public abstract class TeltaNexSubrangedControl : TeltaNexSVControl 
    {
        #region Control bump (nudge) interface properties

        [Category("\tNudge Buttons")]
        [DisplayName("Bump Location")]
        [Description("The location for the 'Nudge' buttons.")]
        [DefaultValue(typeof(BumpLocation),"None")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [PropertyOrder(100)]
        public BumpLocation BumpLoc
        {
            // Hidden from the designer and not serialized by it; persisted only through
            // WriteProperties/ReadProperties, and a change repaints the control.
            get { return m_BumpLocation; }
            set
            {
                m_BumpLocation = value;
                InvalidateEx();
            }
        }
        
        [Category("\tNudge Buttons")]
        [DisplayName("Nudge Type")]
        [DefaultValue(typeof(BumpInterface),"Percent")]
        [Description("Together with 'Increment Amount', determines the amount the control will increment/decrement when a Nudge Button is pressed.")]
        [PropertyOrder(110)]
        public BumpInterface InterfaceType
        {
            // Picks which branch of BumpControl interprets m_Increment; changing it needs no
            // repaint because nothing is drawn from it here.
            get { return m_InterfaceType; }
            set
            {
                m_InterfaceType = value;
            }
        }

        [Category("\tNudge Buttons")]
        [DisplayName("Increment Amount")]
        [Description("Together with 'Nudge Type', determines the amount the control will increment/decrement when a Nudge Button is pressed.")]
        [DefaultValue(5.0)]
        [PropertyOrder(120)]
        public double Increment
        {
            get { return m_Increment; }
            set 
            {
                // Zero or negative amounts are ignored and the previous increment stays, so every
                // bump moves the value by a positive step times its direction.
                if (value > 0.0)
                {
                    m_Increment = value;
                }
            }
        }

        [Category("\tNudge Buttons")]
        [Description("Distance, in pixels from the edge to the Nudge button.")]
        [DefaultValue(0)]
        [PropertyOrder(130)]
        [DisplayName("Nudge Button Separation")]
        public int BumpSeperation
        {
            get { return m_BumpSeperation; }
            set
            {
                m_BumpSeperation = value;
                InvalidateEx();
            }
        }

        #endregion

        #region Min/Max properties

        [Category("\t\t\t\t\t\tParameters")]
        [DisplayName("State Variable Items")]
        [PropertyOrder(100)]
        public override StateVariableItem[] StateVariableItems
        {
            get { return base.StateVariableItems; }
            set
            {
                // The four limit fields are captured before the base setter runs, so whatever that
                // assignment does to them, user-entered limits are re-applied afterwards through
                // the validating setters and re-parsed against the new primary state variable.
                bool vmaxOverride = this.m_MaxOverride;
                bool vminOverride = this.m_MinOverride;
                string vmaxValue = this.m_MaxValStr;
                string vminValue = this.m_MinValStr;

                base.StateVariableItems = value;

                // Max is restored before min, and each setter checks its value against the other's
                // stored string, so a limit pair that no longer fits the new variable's range can
                // be rejected here.
                if (vmaxOverride) SVMax = vmaxValue;
                if (vminOverride) SVMin = vminValue;
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [IosFriendly]
        [DefaultValue(null)]
        [Description("The maximum value that a control may be set to.")]
        [DisplayName("Maximum")]
        [PropertyOrder(200)]
        public string SVMax
        {
            get => this.m_MaxValStr;
            set
            {
                // An empty or null string drops the user override and returns to full scale;
                // StateVariableMinMaxChanged then sees an empty string and takes the variable's
                // value at position 1.
                if (string.IsNullOrEmpty(value))
                {
                    this.m_MaxOverride = false;
                    this.m_MaxPos = 1.0;
                    this.m_MaxVal = 1.0;
                    this.m_MaxValStr = null;
                    this.StateVariableMinMaxChanged(eSvChangeType.EpMax);
                    this.InvalidateEx();
                    return;
                }
                if (NeedsLocalization)
                {
                    value = LocalizeUnitString(value);
                }
                try
                {
                    // Both limits are parsed in the same units so they can be compared; the new
                    // maximum is accepted only when it is strictly greater than the current
                    // minimum, and an equal or lower entry is silently ignored.
                    var vsv1 = this.GetPrimarySV();
                    bool goodSetting = false;
                    if (vsv1 != null)
                    {
                        var vunits = this.GetSVUnits(vsv1);
                        var vmax = vsv1.DeprecatedUnitStringToValueAttributed(value, vunits);
                        var vmin = vsv1.DeprecatedUnitStringToValueAttributed(this.m_MinValStr, vunits);
                        if (vmax > vmin) goodSetting = true;
                    }
                    else
                    {
                        // Without a primary state variable the raw text is kept unvalidated with
                        // the override set and no change notification; it is parsed later, when
                        // StateVariableMinMaxChanged runs, for example from Attached.
                        this.m_MaxValStr = value;
                        this.m_MaxOverride = true;
                    }
                    if (goodSetting)
                    {
                        // The accepted string is rewritten by ValidateUnitString using the
                        // variable's units and Format before the limit is recomputed.
                        this.m_MaxValStr = vsv1.ValidateUnitString(value, GetSVUnits(vsv1), Format);
                        this.m_MaxOverride = true;
                        this.StateVariableMinMaxChanged(eSvChangeType.EpMax);
                        this.InvalidateEx();
                    }
                }
                catch (Exception ex)
                {
                    // Parse or validation failures leave the stored limit unchanged; a designer
                    // gets an error dialog, while a running panel only logs the message.
                    if (DesignMode)
                    {
                        new Dialog<Answer>(DialogType.Error, "Parameter Max set error.", ex.Message, new[] { Answer.OK });
                    }
                    else
                    {
                        TeltaNexLog.Log(
                            0,
                            logType.Undefined,
                            logCategory.Config,
                            logPriority.Low,
                            DateTime.Now,
                            "Parameter Max set error.",
                            ex.Message);
                    }
                }
            }
        }

        [Category("\t\t\t\t\t\tParameters")]
        [IosFriendly]
        [DefaultValue(null)]
        [Description("The minimum value that a control may be set to.")]
        [DisplayName("Minimum")]
        [PropertyOrder(210)]
        public string SVMin
        {
            get => this.m_MinValStr;
            set
            {
                // Mirror of SVMax: an empty string resets to the bottom of the range (position 0)
                // and clears the override.
                if (string.IsNullOrEmpty(value))
                {
                    this.m_MinOverride = false;
                    this.m_MinPos = 0.0;
                    this.m_MinVal = 0.0;
                    this.m_MinValStr = null;
                    this.StateVariableMinMaxChanged(eSvChangeType.EpMin);
                    this.InvalidateEx();
                    return;
                }
                if (NeedsLocalization)
                {
                    value = LocalizeUnitString(value);
                }
                try
                {
                    var vsv1 = this.GetPrimarySV();
                    bool goodSetting = false;
                    if (vsv1 != null)
                    {
                        var vunits = this.GetSVUnits(vsv1);
                        // Here the new text is the minimum and the stored maximum string is the
                        // other bound; the setting is accepted only when max stays strictly above
                        // min.
                        var vmin = vsv1.DeprecatedUnitStringToValueAttributed(value, vunits);
                        var vmax = vsv1.DeprecatedUnitStringToValueAttributed(this.m_MaxValStr, vunits);
                        if (vmax > vmin) goodSetting = true;
                    }
                    else
                    {
                        this.m_MinValStr = value;
                        this.m_MinOverride = true;
                    }
                    if (goodSetting)
                    {
                        this.m_MinValStr = vsv1.ValidateUnitString(value, GetSVUnits(vsv1), Format);
                        this.m_MinOverride = true;
                        this.StateVariableMinMaxChanged(eSvChangeType.EpMin);
                        this.InvalidateEx();
                    }
                }
                catch (Exception ex)
                {
                    if (DesignMode)
                    {
                        new Dialog<Answer>(DialogType.Error, "Parameter Min set error.", ex.Message, new[] { Answer.OK });
                    }
                    else
                    {
                        TeltaNexLog.Log(
                            0,
                            logType.Undefined,
                            logCategory.Config,
                            logPriority.Low,
                            DateTime.Now,
                            "Parameter Min set error.",
                            ex.Message);
                    }
                }
            }
        }

        protected override void ValueUnitChanged()
        {
            base.ValueUnitChanged();
            // Limit strings are re-expressed in the new units so they keep matching the displayed
            // value; the property grid is refreshed only when the control is being designed inside
            // a custom control panel.
            m_MaxValStr = SVStringConvert(m_MaxValStr);
            m_MinValStr = SVStringConvert(m_MinValStr);
            if (InCustomControlPanel && DesignMode)
            {
                RefreshPropertyGrid("SVMax");
                RefreshPropertyGrid("SVMin");
            }
        }

        #endregion Min/Max properties

        #region Ancestor overrides (TeltaNexSVControl)
        /// <summary>
        /// Called by the framework after the control has been added to the system
        /// </summary>
        public override void Attached()
        {
            // Both limits are resolved before base.Attached runs, turning stored or deserialized
            // strings into m_MaxVal/m_MaxPos and m_MinVal/m_MinPos.
            StateVariableMinMaxChanged(eSvChangeType.EpMax);
            StateVariableMinMaxChanged(eSvChangeType.EpMin);
            foreach (StateVariableItem item in _StateVariableItems)
            {
                // Resetting each cache to the -1 sentinel means the next StateVariableValueChanged
                // sees a difference from any position in 0..1 and repaints.
                item.stateCache = StateCacheUnused;
            }
            base.Attached();
        }

        /// <summary>
        /// Called by the framework before the control is removed from the system
        /// </summary>
        public override void Detach()
        {
            // Only the strings and override flags are cleared; the numeric limits and positions
            // keep their last values until the next StateVariableMinMaxChanged.
            base.Detach();
            m_MaxValStr = null;
            m_MinValStr = null;
            m_MaxOverride = false;
            m_MinOverride = false;
        }

        /// <summary>
        /// State variable minimum and/or maximum value(s) changed; update the control
        /// </summary>
        /// <param name="type">specifies which property changed, maximum or minimum</param>
        public override void StateVariableMinMaxChanged(eSvChangeType type) {
            base.StateVariableMinMaxChanged(type);
            StateVariable sv = GetPrimarySV();
            // With no primary state variable the limits stay as they are and no repaint happens.
            if (sv == null) return;
            if (type == eSvChangeType.EpMax)
            {
                // A stored maximum string is used when it is non-empty and either the control is
                // outside a custom control panel or the user set it explicitly; otherwise the
                // variable's full-scale value at position 1 is used.
                if (!string.IsNullOrEmpty(m_MaxValStr) && (!InCustomControlPanel || m_MaxOverride))
                {
                    try
                    {
                        m_MaxVal = sv.UnitStringToUnitValueAttributed(m_MaxValStr, GetSVUnits(sv));
                    }
                    catch(Exception ex)
                    {
                        TeltaNexLog.Log(
                            0,
                            logType.Undefined,
                            logCategory.Config,
                            logPriority.Low,
                            DateTime.Now,
                            "Parameter Set Error",
                            ex.Message);
                        // An unparseable string is logged and replaced by the full-scale maximum
                        // rather than leaving a stale value.
                        m_MaxVal = sv.UnitPosToUnitVal(1);
                    }
                }
                else
                {
                    m_MaxVal = sv.UnitPosToUnitVal(1);
                }
                // Position and string are both rebuilt from the resolved value, so m_MaxValStr
                // ends up in the control's Format and DisplayUnits whatever text was entered.
                m_MaxPos = sv.UnitValToPos(m_MaxVal);
                m_MaxValStr = sv.UnitValueToUnitStringAttributed(m_MaxVal, GetSVUnits(sv), Format, DisplayUnits);
            }
            else if (type == eSvChangeType.EpMin)
            {
                // Same selection rule as the maximum, falling back to the value at position 0.
                if (!string.IsNullOrEmpty(m_MinValStr) && (!InCustomControlPanel || m_MinOverride))
                {
                    try
                    {
                        m_MinVal = sv.UnitStringToUnitValueAttributed(m_MinValStr, GetSVUnits(sv));
                    }
                    catch(Exception ex)
                    {
                        TeltaNexLog.Log(
                            0,
                            logType.Undefined,
                            logCategory.Config,
                            logPriority.Low,
                            DateTime.Now,
                            "Parameter Set Error",
                            ex.Message);
                        m_MinVal = sv.UnitPosToUnitVal(0);
                    }
                }
                else
                {
                    m_MinVal = sv.UnitPosToUnitVal(0);
                }
                m_MinPos = sv.UnitValToPos(m_MinVal);
                m_MinValStr = sv.UnitValueToUnitStringAttributed(m_MinVal, GetSVUnits(sv), Format, DisplayUnits);
            }

            InvalidateEx();
        }

        /// <summary>
        /// Store changes to state variables
        /// </summary>
        /// <param name="obj">The object that changed</param>
        /// <param name="svid">The svid that changed</param>
        public override void StateVariableValueChanged(TELTANEX.VALRIBEX.Storage.Object obj, ushort svid)
        {
            bool update = false;
            foreach (StateVariableItem item in _StateVariableItems)
            {
                // Only items whose object, id and state variable all match the notification are
                // updated; several items may match.
                if (item != null && item.OBJ == obj && item.svID == svid && item.SV != null)
                {
                    // The absolute position is mapped into the limit window and stored as a float,
                    // so repaints happen only when that rounded relative position actually
                    // changes.
                    float rPos = (float)UnitPosToRelativePos(item.SV.UnitPosition);
                    if (rPos != item.stateCache)
                    {
                        item.stateCache = rPos;
                        update = true;
                    }
                }
            }
            if (update) InvalidateEx();
            // The base handler runs after the caches are updated and on every notification,
            // whether or not anything was repainted.
            base.StateVariableValueChanged(obj, svid);
        }
        #endregion

        /// <summary>
        /// Sentinel for an unused state cache; -1 lies outside the 0..1 range a clamped relative
        /// position can take.
        /// </summary>
        protected const float m_stateCacheUnused = -1.0f;
        [Browsable(false)]
        protected override float StateCacheUnused {get {return m_stateCacheUnused;}}

        /// <summary>
        /// Matches the Increment property's default of 5.0; under Percent this is 5 percent of the
        /// limit window per step.
        /// </summary>
        protected double m_Increment = 5.0;
        protected double m_MaxPos = 1.0;
        protected double m_MaxVal = 1.0;

        protected BumpInterface m_InterfaceType;
        protected BumpLocation m_BumpLocation;
        protected int m_BumpSeperation;
        /// <summary>
        /// Set while the down nudge button is held; BumpRepeat reads this flag and m_BumpUpDown on
        /// each timer tick.
        /// </summary>
        protected bool m_BumpDnDown;
        protected Rectangle m_BumpDnRect;
        protected bool m_BumpUpDown;
        protected Rectangle m_BumpUpRect;
        /// <summary>
        /// True when the maximum came from the user rather than the variable's full scale; it
        /// controls whether StateVariableMinMaxChanged honours m_MaxValStr inside a custom control
        /// panel.
        /// </summary>
        protected bool m_MaxOverride;
        protected string m_MaxValStr;
        protected bool m_MinOverride;
        protected double m_MinPos;
        protected double m_MinVal;
        protected string m_MinValStr;

        /// <summary>
        /// Event handler bump repeat timer
        /// </summary>
        protected virtual void BumpRepeat(object sender, EventArgs e)
        {
            // Each held button bumps once per tick, up before down; if both flags are set, both
            // bumps are applied in turn.
            if (m_BumpUpDown) 
            {
                BumpControl(1.0);
            }
            if (m_BumpDnDown) 
            {
                BumpControl(-1.0);
            }
        }

        /// <summary>
        /// Bump the control's state variable value, the amount determined by the control's bump parameters
        /// </summary>
        /// <param name="multiplier">Amount and directing to bump the state variable</param>
        protected void BumpControl(double multiplier)
        {
            StateVariableItem sv = GetPrimarySVItem();
            // Without a primary item or its state variable nothing is changed.
            if (sv == null || sv.SV == null) return;
            // The multiplier gives direction and count: +1 or -1 from keys and buttons, or the
            // wheel's notch count.
            double vbump = multiplier*m_Increment;

            if (m_InterfaceType == BumpInterface.Percent)
            {
                // Percent treats the increment as percent of the limit window; for example, with
                // Increment 5 at relative position 0.98, 0.98 + 0.05 = 1.03 is clamped to 1.0.
                CalculatePercentageRelativePosition(vbump);
            }
            else if(m_InterfaceType == BumpInterface.Bump)
            {
                // Bump lets the state variable turn the step into a target unit value, which is
                // then clamped to the current min/max limits.
                double vunitvalue = sv.SV.UnitBumpToUnitValue(vbump);

                if (vunitvalue > m_MaxVal) vunitvalue = m_MaxVal;
                if (vunitvalue < m_MinVal) vunitvalue = m_MinVal;

                SVValue = vunitvalue;
            }
            else if (m_InterfaceType == BumpInterface.Value)
            {
                double vvalue = SVValue;

                // Value adds the step directly in units; when the limits are not in ascending
                // order the step is subtracted instead, and the result is clamped to the limits.
                if (m_MaxVal > m_MinVal)
                {
                    vvalue = vvalue + vbump;
                }
                else
                {
                    vvalue = vvalue - vbump;
                }
                if (vvalue > m_MaxVal) vvalue = m_MaxVal;
                if (vvalue < m_MinVal) vvalue = m_MinVal;

                SVValue = vvalue;
            }
        }

        /// <summary>
        /// Calculate the ralative position from a nudge increment
        /// </summary>
        /// <param name="bumpAmt">The amount to nudge the control</param>
        protected virtual void CalculatePercentageRelativePosition(double bumpAmt)
        {
            // Reads the cached relative position and writes back through RelativePos, which maps
            // the result into the limit window before setting SVPosition.
            double rel = RelativePos;
            rel = rel + bumpAmt/100.0;
            rel = Math.Max(0.0, rel);
            rel = Math.Min(1.0, rel);
            RelativePos = rel;
            return;
        }

        /// <summary>
        /// Called in response to the mouse wheel
        /// </summary>
        /// <param name="e">Mouse Event Args wheel arguments</param>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Delta is divided by 120 in integer arithmetic, so one notch (120) bumps by 1, -240
            // bumps by -2, and a partial delta of 60 gives 0, which still calls BumpControl but
            // changes nothing.
            if (IsWriteable) BumpControl(e.Delta/120);
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Called in response to a Windows key press
        /// </summary>
        /// <param name="keyData">keys that were pressed</param>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // A read-only control returns false at once, without letting the base class handle any
            // key.
            if (!IsWriteable) return false;
            // Up and Right increase, Down and Left decrease, and the key is reported as handled so
            // focus does not move.
            if (keyData == Keys.Up || keyData == Keys.Right)
            {
                BumpControl(1.0);
                return true;
            }
            else if (keyData == Keys.Down || keyData == Keys.Left)
            {
                BumpControl(-1.0);
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        #region Visual contorl values/state variable conversion
        /// <summary>
        /// Get/set the relative position
        /// </summary>
        [Browsable(false)]
        public double RelativePos
        {
            get
            {
                // In the designer a fixed midpoint is returned; at run time the primary item's
                // cached relative position is read through GetPrimaryStateCache with 0.5 passed
                // in.
                if (DesignMode) return 0.5;
                return GetPrimaryStateCache(0.5f);
            }
            set
            {
                SVPosition = RelativePosToUnitPos(value);
            }
        }

        /// <summary>
        /// Translate state variable position to relative position, based on min/max values
        /// </summary>
        /// <param name="rPos">absolute state variable position, 0 to 1</param>
        /// <returns>The position unchanged if there isn't a valid minimum/maximum range, otherwise, relative position in respect to the min and max values.</returns>
        protected double UnitPosToRelativePos(double rPos)
        {
            // Rescaling happens only when the window is ascending; for example, with m_MinPos 0.2
            // and m_MaxPos 0.6, an absolute position of 0.5 gives (0.5-0.2)/0.4 = 0.75, and
            // positions outside the window clamp to 0 or 1.
            if (m_MaxPos > m_MinPos)
            {
                rPos = (rPos - m_MinPos)/(m_MaxPos - m_MinPos);
                rPos = Math.Min(1.0, rPos);
                rPos = Math.Max(0.0, rPos);
            }
            return rPos;
        }

        /// <summary>
        /// Inverse of UnitPosToRelativePos()
        /// </summary>
        protected virtual double RelativePosToUnitPos(double unitPos)
        {
            // Maps linearly back into the window without clamping; using the same limits, 0.75
            // gives 0.2 + 0.75*0.4 = 0.5.
            return (m_MinPos + unitPos*(m_MaxPos - m_MinPos));
        }

        #endregion

        #region Serialization methods
        /// <summary>
        /// Write properties to a HashTable
        /// </summary>
        /// <param name="h">The HashTable to place the properties in.</param>
        public override void WriteProperties(Hashtable h)
        {
            base.WriteProperties(h);
            // Limit strings are written in the current locale's format, and every entry is stored
            // as text; Hashtable.Add throws if a key is already present.
            h.Add("SVMax", FormatInCurrentLocale(m_MaxValStr));
            h.Add("SVMin", FormatInCurrentLocale(m_MinValStr));
            h.Add("MinOverride", m_MinOverride.ToString());
            h.Add("MaxOverride", m_MaxOverride.ToString());
            h.Add("BumpLocation", m_BumpLocation.ToString());
            h.Add("BumpSeperation", m_BumpSeperation.ToString());
            h.Add("InterfaceType", m_InterfaceType.ToString());
            h.Add("BumpIncrement", m_Increment.ToString());
        }

        /// <summary>
        /// Read properties from a HashTable
        /// </summary>
        /// <param name="h">The HashTable to get the properties from.</param>
        public override void ReadProperties(Hashtable h)
        {
            base.ReadProperties(h);
            // Each entry is converted with the field's current value passed as the fallback; no
            // limits are resolved here, so the strings are parsed later by
            // StateVariableMinMaxChanged, for example from Attached.
            m_MaxValStr = Safe.ToString(h["SVMax"], m_MaxValStr);
            m_MinValStr = Safe.ToString(h["SVMin"], m_MinValStr);
            m_MinOverride = Safe.ToBool(h["MinOverride"], m_MinOverride);
            m_MaxOverride = Safe.ToBool(h["MaxOverride"], m_MaxOverride);
            m_BumpLocation = (BumpLocation )Safe.ToEnum(typeof(BumpLocation), h["BumpLocation"], m_BumpLocation);
            m_BumpSeperation = Safe.ToInt(h["BumpSeperation"], m_BumpSeperation);
            m_InterfaceType = (BumpInterface)Safe.ToEnum(typeof(BumpInterface), h["InterfaceType"], m_InterfaceType);
            m_Increment = Safe.ToDouble(h["BumpIncrement"], m_Increment);
        }
        #endregion

    }
}
