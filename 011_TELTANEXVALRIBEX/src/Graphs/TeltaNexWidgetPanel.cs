namespace TELTANEX.VALRIBEX.Graphs
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using TELTANEX.VALRIBEX.Controls;
    using TELTANEX.VALRIBEX.Storage;

    /// <summary>The parameters of a parametric band a widget can follow.</summary>
    public enum ParameterIndex
    {
        [Description("Active")] Active,
        [Description("Frequency")] Frequency,
        [Description("Gain")] Gain,
        [Description("Q")] Q,
        [Description("Slope")] Slope,
        [Description("Filter Type")] FilterType
    }

    /// <summary>The parameters of a crossover a widget can follow (XoverConfigSVs order).</summary>
    public enum CrossoverIndex
    {
        [Description("Highpass Frequency")] HighpassFrequency,
        [Description("Highpass Type")] HighpassType,
        [Description("Highpass Slope")] HighpassSlope,
        [Description("Lowpass Frequency")] LowpassFrequency,
        [Description("Lowpass Type")] LowpassType,
        [Description("Lowpass Slope")] LowpassSlope,
        [Description("Bandpass Gain")] BandpassGain
    }

    /// <summary>The parameters of a dynamics processor a widget can follow (DynProcessorGraphParams order).</summary>
    public enum DynParameterIndex
    {
        [Description("Active")] Active,
        [Description("Threshold")] Threshold,
        [Description("Ratio")] Ratio,
        [Description("Knee")] Knee,
        [Description("Attack")] Attack,
        [Description("Hold")] Hold,
        [Description("Release")] Release,
        [Description("Gain")] Gain,
        [Description("Range")] Range,
        [Description("Peak Stop Plus")] PeakStopPlus,
        [Description("Overshoot")] Overshoot,
        [Description("Target")] Target,
        [Description("Window")] Window,
        [Description("Limiter Threshold")] LimiterThreshold
    }

    /// <summary>The parameters of a de-esser a widget can follow.</summary>
    public enum DeEsserIndex
    {
        [Description("Active")] Active,
        [Description("Frequency")] Frequency,
        [Description("Threshold")] Threshold
    }

    /// <summary>The parameters of an FIR/IIR filter a widget can follow (FirSVs order).</summary>
    public enum FIRIIRIndex
    {
        [Description("Mode")] Mode,
        [Description("Highpass Frequency")] HighpassFrequency,
        [Description("Lowpass Frequency")] LowpassFrequency,
        [Description("Highpass Slope")] HighpassSlope,
        [Description("Lowpass Slope")] LowpassSlope,
        [Description("Gain")] Gain
    }

    /// <summary>
    /// The parameters a device's processing block offers to widgets: its buddy group, the node
    /// classes that have it, and its parameter names with their indices.
    /// </summary>
    public class CollaborationInfo
    {
        public CollaborationInfo()
        {
            NodeClassIDList = new List<ushort>();
            ParameterList = new List<string>();
            NubIDList = new List<uint>();
        }

        public BuddyProcessingGroups Type { get; set; }
        public List<ushort> NodeClassIDList { get; private set; }
        public List<string> ParameterList { get; private set; }
        public List<uint> NubIDList { get; private set; }
    }

    /// <summary>One widget of a widget panel and the parameter (by index) of the active curve it follows.</summary>
    public class WidgetAssignment
    {
        public string _controlName;
        public TeltaNexSVControl _control;
        public uint _paramNubIdx;

        public WidgetAssignment()
        {
        }

        public WidgetAssignment(WidgetAssignment other)
        {
            _controlName = other._controlName;
            _control = other._control;
            _paramNubIdx = other._paramNubIdx;
            NodeClassID = other.NodeClassID;
        }

        public string ControlName
        {
            get { return _controlName; }
        }

        public uint ParamNubIndex
        {
            get { return _paramNubIdx; }
        }

        /// <summary>The node class whose block the assigned parameter belongs to; 0 for the built-in ones.</summary>
        public ushort NodeClassID { get; set; }
    }

    /// <summary>
    /// A panel of widgets that follow the curve a graph has selected: each widget is attached to
    /// one parameter (by index) of that curve, so a slider can show a band's gain, whichever
    /// band is picked.
    /// </summary>
    [ToolboxName("Graph - Widget Panel")]
    [TeltaNexGraph]
    public class TeltaNexWidgetPanel : TeltaNexPanel
    {
        private List<WidgetAssignment> _assignments = new List<WidgetAssignment>();

        [Category("General")]
        [DisplayName("Graph Name")]
        public string GraphName { get; set; }

        [Category("General")]
        [DisplayName("Graph Collaboration")]
        [Description("The kind of curve whose parameters the widgets follow.")]
        public WidgetCollaborationType GraphCollaboration { get; set; }

        [Browsable(false)]
        public WidgetAssignment[] WidgetAssignments
        {
            get { return _assignments.ToArray(); }
            set { _assignments = new List<WidgetAssignment>(value ?? new WidgetAssignment[0]); }
        }

        /// <summary>
        /// Points the assignment of the widget named oldName (a new one when there is none) at
        /// the widget as it is now named.
        /// </summary>
        public void FixupWidgetAssignment(string oldName, string newName, TeltaNexSVControl control)
        {
            WidgetAssignment wa = _assignments.Find(a => a._controlName == oldName);
            if (wa == null)
            {
                wa = new WidgetAssignment();
                _assignments.Add(wa);
            }
            wa._controlName = newName;
            wa._control = control;
        }

        /// <summary>
        /// Attaches every widget to its parameter of the graph's curve: on an EQ graph the
        /// selected curve when it is of the panel's kind, else the curve with the given index; on
        /// a dynamics graph the processor of the channel with that index.
        /// </summary>
        public void SetActiveCurve(int curveIndex, Control sender)
        {
            if (sender == this)
                return;
            var form = ParentForm as TeltaNexFormBase;
            Control target = (form == null || string.IsNullOrEmpty(GraphName)) ? null : form.FindChildControl(GraphName);
            var dyn = target as TeltaNexDynProcessorGraph;
            if (dyn != null)
            {
                // a dynamics graph names the channel; its processor's first parameter set
                if (curveIndex >= 0 && curveIndex < dyn.Channels.Count && dyn.Channels[curveIndex].Curves.Count > 0 &&
                    dyn.Channels[curveIndex].Curves[0].ParameterList.Count > 0)
                    AttachWidgets(nub => Slot(dyn.Channels[curveIndex].Curves[0].ParameterList[0].Items, nub));
                return;
            }
            var graph = target as TeltaNexEQGraph;
            if (graph == null)
                return;
            TeltaNexEQCurve curve = graph.SelectedCurve;
            if (curve == null || curve.CollaborationType != GraphCollaboration)
            {
                curve = null;
                foreach (EQChannel channel in graph.Channels)
                    foreach (TeltaNexEQCurve c in channel)
                        if (c != null && c.CurveIndex == curveIndex)
                            curve = c;
            }
            if (curve != null)
                AttachWidgets(nub => curve.GetPrimarySVItem((ushort)nub));
        }

        private static StateVariableItem Slot(StateVariableItem[] items, uint nub)
        {
            return nub < items.Length ? items[nub] : null;
        }

        private void AttachWidgets(System.Func<uint, StateVariableItem> itemOf)
        {
            foreach (WidgetAssignment wa in _assignments)
            {
                if (wa._control == null)
                    continue;
                StateVariableItem svi = itemOf(wa._paramNubIdx);
                // a copy of the item: detaching the widget must leave the curve attached
                if (svi != null && svi.SV != null)
                    wa._control.Attach(new StateVariableItem(svi.SV));
                else
                    wa._control.Detach();
            }
        }
    }
}
