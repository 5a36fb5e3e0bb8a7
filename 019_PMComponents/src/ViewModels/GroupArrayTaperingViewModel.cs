using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Graphs;
using TELTANEX.VALRIBEX.Controls;
using PMComponents.Interfaces;
using PMComponents.Views;
using Storage.Band;
using Utilities.ViewModels;

namespace PMComponents.ViewModels
{
    public static class XmlExtensions
    {
        // Get an XML representation of this EQ GainCurve
        public static void ToXml(this PEQ_Params p, System.Xml.XmlTextWriter writer)
        {
            // Elements are written in the same order and under the same names that FromXml reads.
            writer.WriteStartElement("EqParameters");
            writer.WriteStartElement("Active");
            p._ActiveSVI.ToXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("FilterType");
            p._FilterTypeSVI.ToXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("Frequency");
            p._FrequencySVI.ToXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("Gain");
            p._GainSVI.ToXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("Q");
            p._QSVI.ToXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("Slope");
            p._SlopeSVI.ToXml(writer);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        // Setup a Peq from an XML description
        public static void FromXml(this PEQ_Params p, System.Xml.Linq.XElement root)
        {
            var element = root.Element("Active");
            // Without an Active element nothing is read, so every parameter keeps its current
            // item; any other missing element keeps just that one item.
            if (element == null)
                return;
            p._ActiveSVI = StateVariableItem.FromXml(element.Element("StateVariableItem"));
            element = root.Element("FilterType");
            if (element != null)
                p._FilterTypeSVI = StateVariableItem.FromXml(element.Element("StateVariableItem"));
            element = root.Element("Frequency");
            if (element != null)
                p._FrequencySVI = StateVariableItem.FromXml(element.Element("StateVariableItem"));
            element = root.Element("Gain");
            if (element != null)
                p._GainSVI = StateVariableItem.FromXml(element.Element("StateVariableItem"));
            element = root.Element("Q");
            if (element != null)
                p._QSVI = StateVariableItem.FromXml(element.Element("StateVariableItem"));
            element = root.Element("Slope");
            if (element != null)
                p._SlopeSVI = StateVariableItem.FromXml(element.Element("StateVariableItem"));
        }
    }

    /// <summary>
    /// The view model on a tab of the GroupPanelViewModel for
    /// group array tapering for input to networked processors connected to
    /// HiQnet controlled devices.
    /// </summary>
    public sealed class GroupArrayTaperingViewModel :
        Screen,
        IGroupArrayTaperingViewModel, IWindowViewModel
    {
        #region Private mbrs

        /// <summary>
        /// Indexed by graph curve slot 0..4; the same slot is used for CurveAbbrev, so both arrays
        /// must stay in step.
        /// </summary>
        private static readonly double[] CurveStartFreq = new[] { 500d, 3000, 6300d, 12000, 6300d };
        private static readonly string[] CurveAbbrev = new[] {"ASC", "PEQ1", "PEQ2", "AAC", "TDC"};

        private const float DefaultFreq = 1000f;

        private readonly Dictionary<BandGroupIndex, BandGroup> _eqBandDataArrayLevel = new Dictionary<BandGroupIndex, BandGroup>();
        private readonly Dictionary<BandGroupIndex, BandGroup> _eqBandDataCircuitLevel = new Dictionary<BandGroupIndex, BandGroup>();

        private readonly IWindowRemote _remote;

        #endregion // Private mbrs

        #region Constructors

        public GroupArrayTaperingViewModel()
        {
            _remote = Utilities.ServiceLocator.Instance.GetService<ICommonRemoteFactory>()
                .CreateRemote(() => this, WaysToDisappear.Both);
            EQGraph = new TeltaNexEQGraph();
            EQGraph.FixParentChangedForWPF();
            EQGraph.NubDrawPeqWhen = NubDrawWhen.OnMouseInOut;
            DisplayName = "Group Array Tapering";
        }

        #endregion // Constructors

        #region Public Methods

        public void Dispose()
        {
            // Bands are disposed and the graph detached before the graph itself is disposed.
            DetachEqGraph();
            if (Selector != null)
            {
                Selector.SelectionChanged -= GroupingSelectionChanged;
            }
            EQGraph.Dispose();
            // Handlers are removed only when a view is set; InitializeView must have run with this
            // same view for the removals to match.
            if (View != null)
            {
                View._graphButtons.SaveGraph -= GraphButtons_UpdateGraph;
                View._atmosAbsorptionCompensation.SaveGraph -= GraphButtons_UpdateGraph;
                View._hfThrowCompensation.SaveGraph -= GraphButtons_UpdateGraph;
                View._arraySizeCompensation.SaveGraph -= GraphButtons_UpdateGraph;
                View._userPEQ1.SaveGraph -= GraphButtons_UpdateGraph;
                View._userPEQ2.SaveGraph -= GraphButtons_UpdateGraph;
            }
        }

        // Called when ViewModel is activated.
        public void InitializeViewModel()
        {
            // Setup up responsiveness to Super models' labels; make them visible
            EQGraph.DrawLargeNubs = true;
            EQGraph.AlwaysDrawNubsAndLabels = true;

            // The selector is hooked once; it is unhooked only in Dispose.
            if (Selector == null)
            {
                Selector = MuteMediator.Instance.GroupingToolboxVM;
                Selector.SelectionChanged += GroupingSelectionChanged;
            }

            var groupModel = Selector.SelectedModel;
            // With no selection or no bandpasses both dictionaries stay empty, so later attaches
            // give curves with no parameters.
            if (groupModel == null || groupModel.Bandpasses == null || groupModel.Bandpasses.Count == 0)
                return;

            // if its a speaker we need to get all the affix circuit bandpasses as well
            var speakerTemplate = Selector.ParentModel as SpeakerTemplate;
            // For a speaker, bands from every circuit in the same column of each child array are
            // gathered into the array-level set; the column is taken from the first bandpass's
            // circuit only.
            if (speakerTemplate != null) {
                var circuitId = groupModel.Bandpasses[0].CircuitId;

                var arrayCnCs = new List<CircuitableGriddedNodeCollection>();
                var service = Utilities.ServiceLocator.Instance.GetService<IPMVenueViewModel>();
                foreach (var k in speakerTemplate.ArrayChildrenKeys)
                {
                    var venueItemViewModel = service.Find(k) as SpeakerCollectionBaseViewModel;
                    if ( venueItemViewModel == null)
                        continue;
                    var collector = venueItemViewModel.Model as CircuitableGriddedNodeCollection;
                    if (collector == null)
                        continue;
                    arrayCnCs.Add(collector);
                }

                foreach (var collector in arrayCnCs) {
                    if (collector == null)
                        continue;
                    var idx = collector.GetCircuitColumn(circuitId);
                    var circuits = collector.GetCircuitsInColumn(idx);
                    circuits.ForEach(c => c.Bandpasses.ForEach(bp => EQGraphSetupHelper.CollectBandData(bp, _eqBandDataArrayLevel)));
                }
            }
            EQGraphSetupHelper.PopulateEQBandData(groupModel.Bandpasses, _eqBandDataCircuitLevel);
        }

        // Called when view is activated
        public void InitializeView()
        {
            // Hook up all graph editor buttons.
            View._graphButtons.InitializeViewModels();
            View._graphButtons.SaveGraph += GraphButtons_UpdateGraph;
            View._atmosAbsorptionCompensation.SaveGraph += GraphButtons_UpdateGraph;
            View._hfThrowCompensation.SaveGraph += GraphButtons_UpdateGraph;
            View._arraySizeCompensation.SaveGraph += GraphButtons_UpdateGraph;
            View._userPEQ1.SaveGraph += GraphButtons_UpdateGraph;
            View._userPEQ2.SaveGraph += GraphButtons_UpdateGraph;

            View._graphButtons.EnableControls(true);
            // The frequency lock button is hidden because frequency editing is always locked here.
            View._graphButtons._frequencyLockButton.Visibility = Visibility.Collapsed; // Locked always
            SetupFilterIncrements();
            SetupFilterTypeFilters();

            var availableSVIs = AttachGraphCollectingActiveSVIs();

            // SetData is skipped for an invalid array tapering selection, so the graph buttons
            // keep no data.
            if (Selector.SelectedModel != null && Selector.IsValidArrayTaperingSelection)
            {
                View._graphButtons.SetData(EQGraph, availableSVIs, null, Selector.SelectedModel.GuidId);
            }
        }

        #endregion // Public Methods

        #region Private Methods

        private List<IStateVariableItem> AttachGraphCollectingActiveSVIs()
        {
            var svis = new List<IStateVariableItem>();
            // sort the groups into graph
            EQGraphSetupHelper.SetupEqGraphForArrayShading(EQGraph, 5); // 5 curves, array level collecting

            // Slot order: circuit selection shares slots 0 and 3..4 across the array level and
            // slots 1..2 per circuit; slot 4 drops gain for array bands not found at the circuit
            // level.
            if (Selector.SelectedModel as CircuitBandpassGroup != null)
            {
                svis.AddRange(AttachGraphCollectingActiveSVIs(_eqBandDataArrayLevel, 0));
                svis.AddRange(AttachGraphCollectingActiveSVIs(_eqBandDataCircuitLevel, 2));
                svis.AddRange(AttachGraphCollectingActiveSVIs(_eqBandDataCircuitLevel, 3));
                svis.AddRange(AttachGraphCollectingActiveSVIs(_eqBandDataArrayLevel, 4));
                svis.AddRange(AttachGraphCollectingActiveSVIs(_eqBandDataArrayLevel, 5, _eqBandDataCircuitLevel));

                View.SetEnableforCircuitControls();
            } else if (Selector.SelectedModel as SpeakerTemplate != null) {
                // these are used only for speaker editing, not circuit bandpass editing
                svis.AddRange(AttachGraphCollectingActiveSVIs(_eqBandDataCircuitLevel, 0));
                svis.AddRange(AttachGraphCollectingActiveSVIs(_eqBandDataCircuitLevel, 2));
                svis.AddRange(AttachGraphCollectingActiveSVIs(_eqBandDataCircuitLevel, 3));
                svis.AddRange(AttachGraphCollectingActiveSVIs(_eqBandDataCircuitLevel, 4));
                svis.AddRange(AttachGraphCollectingActiveSVIs(_eqBandDataCircuitLevel, 5));
                DoDefaultValues();
                View.SetEnableforArrayFilters();
            }
            // This runs a second time for the speaker case; after the first run the curves no
            // longer match the defaults, so the second run writes nothing.
            DoDefaultValues();

            return svis;
        }

        // check for all-default values and replace with USER_PEQ1,2 default
        private void DoDefaultValues()
        {
            // Per slot, these are the center frequencies a fresh curve is expected to have; slots
            // 1..3 are compared against DefaultFreq rather than CurveStartFreq.
            var centerFreqs = new[] { 500f, DefaultFreq, DefaultFreq, DefaultFreq, 6300f };
            var allAreDefaults = true;
            // Only when all five curves sit at their expected frequency with exactly 0 dB gain are
            // the curves treated as untouched; one edited curve stops the defaults from being
            // written.
            for (var i = 0; i < CurveStartFreq.Length; i++)
            {
                // A curve that is not an TeltaNexParametricEQCurve gives null here and throws on the
                // next line.
                var curve = EQGraph.Channels[0].Curves[i] as TeltaNexParametricEQCurve;
                if (curve.CenterFreq != centerFreqs[i] || curve.GainDB != 0)
                {
                    allAreDefaults = false;
                    break;
                }
            }
            if (allAreDefaults)
            {
                // Only slots 1..3 are moved to their start frequencies (3000, 6300 and 12000 Hz);
                // slots 0 and 4 already start at 500 and 6300 Hz.
                var peq1Curve = EQGraph.Channels[0].Curves[1] as TeltaNexParametricEQCurve;
                SetupDefaultCurve(peq1Curve, 1);
                var peq2Curve = EQGraph.Channels[0].Curves[2] as TeltaNexParametricEQCurve;
                SetupDefaultCurve(peq2Curve, 2);
                var peq3Curve = EQGraph.Channels[0].Curves[3] as TeltaNexParametricEQCurve;
                SetupDefaultCurve(peq3Curve, 3);
            }
        }

        // Determine increments of controls
        private void SetupFilterIncrements()
        {
            // EQ increment in 0.5dB steps
            PMComponents.Controls.EqFilterEditor.ConfigureGain(
                new List<PMComponents.Controls.EqFilterEditor> {View._atmosAbsorptionCompensation, View._hfThrowCompensation, View._arraySizeCompensation, View._userPEQ1, View._userPEQ2},
                BumpInterface.Step,
                0.5);
        }

        /// <summary>
        /// SetupFilterTypeFilters whill make texts that we want to remove from MenuCommand list
        /// </summary>
        private void SetupFilterTypeFilters()
        {
            // HP EQ is the choice to make ATM compensation
            var stCmd1 = new List<object> { "HP Shelf EQ", "HP Shelf 6dB/oct", "Parametric EQ" };
            View._atmosAbsorptionCompensation.SetFilterTypeFilters(stCmd1);

            // HF Shelf EQ and HP EQ are choices to make HF compensation
            var stCmd2 = new List<object> { "HP Shelf EQ", "HP Shelf 6dB/oct", "Parametric EQ" };
            View._hfThrowCompensation.SetFilterTypeFilters(stCmd2);

            // LP EQs are the choices to make Array taper function
            var stCmd3 = new List<object> { "LP Shelf 6dB/oct", "LP Shelf EQ" };
            View._arraySizeCompensation.SetFilterTypeFilters(stCmd3);

            // PEQ-1 stand for user PEQ 1st curve
            var stCmd4 = new List<object> { "Parametric EQ" };
            View._userPEQ1.SetFilterTypeFilters(stCmd4);

            // PEQ-2 stand for user PEQ 2nd curve
            var stCmd5 = new List<object> { "Parametric EQ" };
            View._userPEQ2.SetFilterTypeFilters(stCmd5);

            // Both user PEQ editors allow only Parametric EQ, so pasting a filter type into them
            // is turned off.
            View._userPEQ1.CanPasteFilterType = View._userPEQ2.CanPasteFilterType = false;
        }

        private IEnumerable<StateVariableItem> AttachGraphCollectingActiveSVIs(Dictionary<BandGroupIndex, BandGroup> eqBandData, int reservedIndex, Dictionary<BandGroupIndex, BandGroup> removeGainAndActiveForEQBandDataNotInThisList = null)
        {
            // now, connect all the bandgroups into the single bandGroups
            var svis = new List<StateVariableItem>();
            // Reserved index 0 and 1 both map to slot 0 and index n above 0 maps to slot n-1, so
            // the calls with 0 and 2..5 fill graph curves 0..4. For example, index 5 uses slot 4,
            // curve 4 and label "TDC".
            var intReservedIndex = reservedIndex;
            if (reservedIndex > 0)
                intReservedIndex = reservedIndex - 1;

            var parameters = new List<GraphParamBase>();      // collecting the Peq_Params data of all grouped circuit
            foreach (var bandGroup in eqBandData.Values)   // find in every circuit
            {
                // Bands that are not EqBand (or are empty) are skipped, so a curve can end up with
                // fewer parameters than there are circuits, or none.
                var band = bandGroup.ReservedBands[intReservedIndex] as EqBand;

                if (band == null)
                    continue;

                // When a second dictionary is given, a band whose gain variable is not shared by
                // any band in that dictionary loses its gain and active items, so it still draws
                // but is not offered for saving. Each band in that dictionary must have an EqBand
                // at the same reserved slot, or the cast yields null and the lookup throws.
                if (removeGainAndActiveForEQBandDataNotInThisList != null && 
                    removeGainAndActiveForEQBandDataNotInThisList.Values.All(bg => (object)(bg.ReservedBands[intReservedIndex] as EqBand).Parameters._GainSVI.SV != (object)band.Parameters._GainSVI.SV))
                {
                    band.Parameters._GainSVI = null;
                    band.Parameters._ActiveSVI = null;
                } else
                    svis.Add(band.Parameters._ActiveSVI);
                parameters.Add(band.Parameters);      // collecting the Peq_Params data in same indexed Band every Channel
            }


            // Curves must already exist on channel 0; SetupEqGraphForArrayShading creates five of
            // them, so slots above 4 would fail here.
            var curve = EQGraph.Channels[0].Curves[intReservedIndex] as TeltaNexParametricEQCurve;

            var sModel = Selector.SelectedModel as SpeakerTemplate;
            if (sModel != null)
            {
                // The pratio and step controls are disabled when the group selection is Speakers.
                // The HP Graph Drawing's handles are locked using pratio of 4, and steps are locked using step of 0.5
                switch (reservedIndex)
                {
                    case 0:     // AC, HF Throw
                    case 4:     // TDC (Speaker ATC)
                        break;
                    default:    // do not enable all editing of curves not used when Speaker template selected
                        curve.IsSelectable = false;
                        curve.CanBeDrawn = false;
                        curve.IsMixedStateOnGraphLabelVisible = false;
                        break;
                }
                View._hfThrowCompensation.AllowOrDisAllowSpinners(false);
                View._userPEQ1.AllowOrDisAllowSpinners(false);
                View._userPEQ2.AllowOrDisAllowSpinners(false);
            }
            else
            {
                // The PEQ1 and PEQ2 are grayed out (can not be changed) when Array Tapering selection is Array.
                if (reservedIndex != 2  && reservedIndex != 3 && reservedIndex != 5) // Array Size Comp, High Frequency throw, Total Delay Compensation (use Circuit EQ)
                {
                    curve.IsSelectable = false;
                    curve.CanBeDrawn = false;
                }
                View._hfThrowCompensation.AllowOrDisAllowSpinners(true);
                View._userPEQ1.AllowOrDisAllowSpinners(true);
                View._userPEQ2.AllowOrDisAllowSpinners(true);
            }
            // Attaching happens after the lock flags are set, so the curve is labelled and given
            // its parameters with its editability already decided.
            AttachCurve(curve, parameters, intReservedIndex);       // finally all Peq_Params data will be attached to Curve

            return svis;
        }

        private void AttachCurve(TeltaNexParametricEQCurve curve, IEnumerable<GraphParamBase> parameters, int number)
        {
            // The number is a slot (0..4) and indexes both tables, so CurveStartFreq and
            // CurveAbbrev must stay the same length as the curve count.
            curve.CurveLabel = CurveAbbrev[number];               // renaming of Curve
            curve.Parameters = parameters.ToArray();              // setup Parameters into EQ Graph
            curve.DefaultFreq = CurveStartFreq[number];
        }

        private void DetachEqGraph()
        {
            foreach ( var bg in _eqBandDataArrayLevel.Values)
            {
                foreach (var eqBand in bg)
                {
                    ((EqBand) eqBand).Dispose();
                }
            }
            foreach (var bg in _eqBandDataCircuitLevel.Values)
            {
                foreach (var eqBand in bg)
                {
                    ((EqBand)eqBand).Dispose();
                }
            }
            _eqBandDataArrayLevel.Clear();
            _eqBandDataCircuitLevel.Clear();
            EQGraph.Detach();
        }

        private void SetupDefaultCurve(TeltaNexParametricEQCurve curve, int number)
        {
            // Each value is set first, then its shadow state variable is pushed so the device gets
            // the change; skipping UpdateShadowSVs leaves only the graph changed.
            curve.CenterFreq = CurveStartFreq[number];
            curve.UpdateShadowSVs((int)EqParameterType.eqFreqency);    // send out HIQnet message of Frequency

            curve.Active = true;    // from setup Active value
            curve.UpdateShadowSVs((int)EqParameterType.eqActive);   // finally just send it

            // PEQ4's Slope should be 4dB
            if (number == 3)
            {
                curve.Slope = 4;
                curve.UpdateShadowSVs((int)EqParameterType.eqSlope);    // send out HIQnet message of Slope
            }
        }

        /// <summary>
        /// this function is used to replace the EqFilter editors and thus all EqCurve settings will look proper.
        /// </summary>
        private void ReattachEditors()
        {
            using (new Utilities.WaitCursor())
            {
                // How to attach control to the curve
                View._arraySizeCompensation.AttachFilterControls(EQGraph.Channels[0].Curves[0]);
                View._userPEQ1.AttachFilterControls(EQGraph.Channels[0].Curves[1]);
                View._userPEQ2.AttachFilterControls(EQGraph.Channels[0].Curves[2]);
                View._atmosAbsorptionCompensation.AttachFilterControls(EQGraph.Channels[0].Curves[3]);
                View._hfThrowCompensation.AttachFilterControls(EQGraph.Channels[0].Curves[4]);
            }
        }

        #endregion // Private Methods

        #region Event Handlers

        // Locked Graph Shape - To make the shape of the line be always same rather than the fields be modified, the graph will be updated when the fild changed.
        private void GraphButtons_UpdateGraph()
        {
            // Just need to do nothing
            return;
        }

        #endregion // Event Handlers

        internal GroupArrayTaperingView View { get; set; }
        internal readonly TeltaNexEQGraph EQGraph;
        internal IGroupingSelector Selector;

        #region Implementations

        # region IWindowViewModel
        public IWindowRemote Remote { get { return _remote; } }

        public DockManagerSettings DefaultDisplaySettings
        {
            get { return new DockManagerSettings(true, Infragistics.Windows.DockManager.PaneLocation.Unpinned); }
        }

        public DocumentOrderOptions DockOrder { get { return DocumentOrderOptions.First; } }

        public IVenueElementKey AssociatedElementKey { get { return null; } }

        public bool ReplacesViewsOfSameOrder
        {
            get { return false; }
        }
        # endregion

        # region IHaveCustomVisibilityConditions
        public bool CustomVisibilityCondition { get { return true; } }
        # endregion

        private void GroupingSelectionChanged( bool isDelaySpinnerEnabled)
        {
            // The view stays disabled for an invalid or empty selection, because the early return
            // skips re-enabling it.
            View.IsEnabled = false;
            // The old bands are disposed and the dictionaries cleared before InitializeViewModel
            // refills them, so bands from the previous selection never mix in.
            DetachEqGraph();
            if (Selector.SelectedModel == null || !Selector.IsValidArrayTaperingSelection)
                return;
            InitializeViewModel();
            var availableSVIs = AttachGraphCollectingActiveSVIs();
            View._graphButtons.SetData(EQGraph, availableSVIs, null, Selector.SelectedModel.GuidId);

            // Editors are reattached later on idle, after the graph has its new curves and
            // parameters.
            Foundation.IdleMethodManager.Queue(ReattachEditors);

            View.IsEnabled = true;
        }
        # endregion
    }
}
