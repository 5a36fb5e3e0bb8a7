/*
 * Provides the helper button row under an EQ graph: bypass-all, delete-all, frequency lock, new
 * filter, copy-all and paste-all, each backed by a QButtonViewModel whose ClickAction calls a
 * private handler here. InitializeViewModels builds the view models and binds them to the buttons,
 * and must run before SetData, because SetData writes the bypass view model's StateVariableItems.
 * The owner then passes in the graph, the selected group Guid and the bypass state variables, and
 * most handlers act on curves of the first or selected channel. Edits that change curves raise
 * SaveGraph, and copy/paste keeps the copied filters in this control between clicks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Components;
using Components.ViewModels;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Controls.Graphs;
using TELTANEX.VALRIBEX.Graphs;
using Storage.Band;
using Utilities;

namespace PMComponents.Views
{
    /// <summary>
    /// Interaction logic for GraphHelperButtons.xaml
    /// </summary>
    public partial class GraphHelperButtons
    {
        /// <summary>
        /// Raised after delete-all, new filter and paste-all change curves, so the owner can
        /// persist the graph; it is not raised for bypass or frequency lock.
        /// </summary>
        public event Action SaveGraph;

        /// <summary>
        /// Gain in dB given to a curve claimed by the new-filter button.
        /// </summary>
        private const double NEW_FILTER_GAIN = 0.01;
        /// <summary>
        /// Fallback centre frequency when GetNewFilterFrequency finds no free value below
        /// FREQUENCY_RANGE_END.
        /// </summary>
        private const double DEFAULT_FREQUENCY = 1000;
        private const int FREQUENCY_RANGE_START = 20;
        private const int FREQUENCY_RANGE_END = 20000;
        private const string VENUE = "Venue";

        private TeltaNexEQGraph _eqGraph;
        private bool _isArrayCalibration;
        private bool _areButtonsEnabled;
        private QButtonViewModel _bypassViewModel;
        private QButtonViewModel _deleteViewModel;
        private QButtonViewModel _frequencyLockViewModel;
        private QButtonViewModel _newFilterViewModel;
        private QButtonViewModel _copyAllViewModel;
        private QButtonViewModel _pasteAllViewModel;
        /// <summary>
        /// Group Guid the handlers use to pick which curves belong to the edited group.
        /// </summary>
        private Guid _selectedCompositeGuid;
        /// <summary>
        /// Snapshot from the last copy-all; null until the first copy and again after Dispose,
        /// which IsCopied reports.
        /// </summary>
        private List<EQCurveInfo> _copiedFilters;

        public GraphHelperButtons()
        {
            InitializeComponent();
            // Paste stays disabled until CopyAllUpdates has stored something to paste.
            _pasteAllButton.IsEnabled = false;
        }

        public bool IsCopied { get { return _copiedFilters != null; } }

        public void SetData(TeltaNexEQGraph eQGraph, Dictionary<BandGroupIndex, BandGroup> eqBandData, Dictionary<int, GraphParamBase[]> savedBypassParameters, Guid selectedGroupGuid)
        {
            // GetBypassParams reads _isArrayCalibration, so it is set from this graph before the
            // bands are chosen.
            _isArrayCalibration = eQGraph.InArrayCalibrationPanel;
            SetData(eQGraph, GetBypassParams(eqBandData), savedBypassParameters, selectedGroupGuid);
        }

        public void SetData(TeltaNexEQGraph eQGraph, List<IStateVariableItem> bypassParams, Dictionary<int, GraphParamBase[]> savedBypassParameters, Guid selectedGroupGuid)
        {
            _eqGraph = eQGraph;
            _selectedCompositeGuid = selectedGroupGuid;
            // Repeats the assignment so that callers of this overload, which skips
            // GetBypassParams, still get the flag from the graph.
            _isArrayCalibration = _eqGraph.InArrayCalibrationPanel;
            _areButtonsEnabled = true;
            SetBypassSVs(savedBypassParameters, bypassParams);
        }

        public void Dispose()
        {
            // A null bypass view model means InitializeViewModels never ran; all six view models
            // are created together there, so one check covers them.
            if(_bypassViewModel == null)
                return;

            _bypassViewModel.Dispose();
            _deleteViewModel.Dispose();
            _frequencyLockViewModel.Dispose();
            _newFilterViewModel.Dispose();
            _copyAllViewModel.Dispose();
            _pasteAllViewModel.Dispose();
            if (_copiedFilters != null)
            {
                _copiedFilters.Clear();
                _copiedFilters = null;
            }
        }

        /// <summary>
        /// Both bypass items show "ALL ON" and differ only in colour and value (0 or 1); BypassAll
        /// turns the selected value into the Active flag.
        /// </summary>
        public void InitializeViewModels()
        {
            var deleteAll = new ButtonItem(System.Windows.Media.Color.FromArgb(255, 70, 70, 71), "DELETE ALL", string.Empty, 0);
            var freqLockUnselected = new ButtonItem(System.Windows.Media.Color.FromArgb(255, 70, 70, 71), "FREQUENCY LOCK", string.Empty, 0);
            var freqLockSelected = new ButtonItem(System.Windows.Media.Color.FromArgb(255, 22, 104, 167), "FREQUENCY LOCK", string.Empty, 1);
            var newFilter = new ButtonItem(System.Windows.Media.Color.FromArgb(255, 70, 70, 71), "NEW FILTER", string.Empty, 0);
            var copyAll = new ButtonItem(System.Windows.Media.Color.FromArgb(255, 70, 70, 71), "COPY ALL", string.Empty, 0);
            var pasteAll = new ButtonItem(System.Windows.Media.Color.FromArgb(255, 70, 70, 71), "PASTE ALL", string.Empty, 0);
            var allOffItem = new ButtonItem(System.Windows.Media.Color.FromArgb(255, 70, 70, 71), "ALL ON", string.Empty, 0);
            var allOnItem = new ButtonItem(System.Windows.Media.Color.FromArgb(255, 22, 104, 167), "ALL ON", string.Empty, 1);

            _bypassViewModel = new QButtonViewModel(new QMultiParameterModel())
            {
                Size = new System.Windows.Size(77, 30),
                OverrideAlert = true
            };
            _bypassViewModel.Items.Add(allOffItem);
            _bypassViewModel.Items.Add(allOnItem);
            _bypassViewModel.SelectedItem = allOffItem;
            _bypassViewModel.ValueEquation = VEQSelect.DIV_BY;
            _bypassViewModel.ClickAction = BypassAll;

            _deleteViewModel = new QButtonViewModel(new QMultiParameterModel())
            {
                Size = new System.Windows.Size(77, 30),
                OverrideAlert = true
            };
            _deleteViewModel.Items.Add(deleteAll);
            _deleteViewModel.SelectedItem = deleteAll;
            _deleteViewModel.ClickAction = DeleteAll;

            _frequencyLockViewModel = new QButtonViewModel(new QMultiParameterModel())
            {
                Size = new System.Windows.Size(77, 30),
                OverrideAlert = true
            };
            _frequencyLockViewModel.Items.Add(freqLockSelected);
            _frequencyLockViewModel.Items.Add(freqLockUnselected);
            // The frequency-lock state is read from the graph only if a graph was set before this
            // call; otherwise the button starts unchecked.
            if (_eqGraph != null && _eqGraph.IsFrequencyLocked)
            {
                _frequencyLockViewModel.IsChecked = true;
                _frequencyLockViewModel.SelectedItem = freqLockSelected;
            }
            else
            {
                _frequencyLockViewModel.SelectedItem = freqLockUnselected;
            }
            _frequencyLockViewModel.ClickAction = LockFrequency;

            _newFilterViewModel = new QButtonViewModel(new QMultiParameterModel())
            {
                Size = new System.Windows.Size(77, 30),
                OverrideAlert = true
            };
            _newFilterViewModel.Items.Add(newFilter);
            _newFilterViewModel.SelectedItem = newFilter;
            _newFilterViewModel.ClickAction = NewFilterUpdates;

            _copyAllViewModel = new QButtonViewModel(new QMultiParameterModel())
            {
                Size = new System.Windows.Size(77, 30),
                OverrideAlert = true
            };
            _copyAllViewModel.Items.Add(copyAll);
            _copyAllViewModel.SelectedItem = copyAll;
            _copyAllViewModel.ClickAction = CopyAllUpdates;

            _pasteAllViewModel = new QButtonViewModel(new QMultiParameterModel())
            {
                Size = new System.Windows.Size(77, 30),
                OverrideAlert = true
            };
            _pasteAllViewModel.Items.Add(pasteAll);
            _pasteAllViewModel.SelectedItem = pasteAll;
            _pasteAllViewModel.ClickAction = PasteAllUpdates;

            _bypassAllButton.DataContext = _bypassViewModel;
            _deleteAllButton.DataContext = _deleteViewModel;
            _frequencyLockButton.DataContext = _frequencyLockViewModel;
            _newFilterButton.DataContext = _newFilterViewModel;
            _copyAllButton.DataContext = _copyAllViewModel;
            _pasteAllButton.DataContext = _pasteAllViewModel;

            // New filter, copy and paste are built and bound but start collapsed, so they stay
            // hidden unless their Visibility is changed elsewhere.
            _newFilterButton.Visibility = System.Windows.Visibility.Collapsed;
            _copyAllButton.Visibility = System.Windows.Visibility.Collapsed;
            _pasteAllButton.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Saved parameters take priority: every PEQ_Params in every saved array contributes its
        /// active state variable. Without saved parameters, the given list is used only in the
        /// array calibration panel; otherwise the existing items are left as they are.
        /// </summary>
        private void SetBypassSVs(Dictionary<int, GraphParamBase[]> savedBypassParameters, List<IStateVariableItem> bypassParams)
        {
            if (savedBypassParameters != null && savedBypassParameters.Count > 0)
            {
                var allParameters = new List<IStateVariableItem>();

                foreach (var parameterArray in savedBypassParameters.Values)
                {
                    foreach (var parameter in parameterArray)
                    {
                        // The cast assumes every saved GraphParamBase is a PEQ_Params; any other
                        // type throws InvalidCastException.
                        var peqCurve = (PEQ_Params)parameter;
                        allParameters.Add(peqCurve._ActiveSVI);
                    }
                }
                _bypassViewModel.StateVariableItems = allParameters;
            }
            else
            {
                if (_eqGraph.InArrayCalibrationPanel)
                {
                    _bypassViewModel.StateVariableItems = bypassParams;
                }
            }

            
        }

        /// <summary>
        /// Rebuilds the bypass state variables from the first channel's curves. It starts from a
        /// copy of the current items. Used filters add any active state variable that is not
        /// already present, matched on svID and ObjectAddrStr. An unused curve whose first
        /// parameter matches a present item removes every item with that svID and address, but only
        /// when its centre frequency differs from its default.
        /// </summary>
        public void DetermineSVsForCurrentCurves()
        {
            if (_bypassViewModel == null)
                return;

            // The items are copied into a new list so the loop below can add and remove entries
            // while reading the current list in the Find calls.
            var initialSVIs = new IStateVariableItem[_bypassViewModel.StateVariableItems.Count];
            _bypassViewModel.StateVariableItems.CopyTo(initialSVIs);
            var SVIToRemove = initialSVIs.ToList();

            if (!_eqGraph.Channels.Any())
                return;

            foreach (var curve in _eqGraph.Channels.First().Curves)
            {
                TeltaNexParametricEQCurve parametricCurve = (TeltaNexParametricEQCurve)curve;
                // Curves with an empty CompositeGuid are treated as belonging to every group, so
                // they are never skipped.
                if (parametricCurve.CompositeGuid != _selectedCompositeGuid && parametricCurve.CompositeGuid != Guid.Empty)
                    continue;

                if (parametricCurve.IsFilterUsed)
                {
                    TelnetLog.Assert(parametricCurve.Parameters != null);

                    if (parametricCurve.Parameters != null)
                    {
                        foreach (var param in parametricCurve.Parameters)
                        {
                            var curveParams = (PEQ_Params)param;

                            if(_bypassViewModel.StateVariableItems.Find(o => o.svID == curveParams._ActiveSVI.svID &&
                                                                        o.ObjectAddrStr.Equals(curveParams._ActiveSVI.ObjectAddrStr)) == null)
                            {
                                SVIToRemove.Add(curveParams._ActiveSVI);
                            }
                        }
                    }
                }
                else 
                {
                    var paramToCheck = parametricCurve.Parameters.First() as PEQ_Params;
                    var foundSVIs = new List<IStateVariableItem>();
                    if (paramToCheck != null)
                    {
                        foundSVIs = _bypassViewModel.StateVariableItems.FindAll(o => o.svID == paramToCheck._ActiveSVI.svID &&
                                                                                    o.ObjectAddrStr.Equals(paramToCheck._ActiveSVI.ObjectAddrStr));
                    }

                    if (foundSVIs.Count > 0 && parametricCurve.CenterFreq != parametricCurve.DefaultFreq)
                    {
                        SVIToRemove.RemoveAll(o => o.svID == foundSVIs.First().svID &&
                                                    o.ObjectAddrStr.Equals(foundSVIs.First().ObjectAddrStr));
                    }
                }
            }

            _bypassViewModel.StateVariableItems = SVIToRemove;
        }

        public void CollapseDeleteAll()
        {
            _deleteAllButton.Visibility = System.Windows.Visibility.Collapsed;
        }

        public void RestoreDeleteAll()
        {
            _deleteAllButton.Visibility = System.Windows.Visibility.Visible;
        }

        public void EnableControls(bool enable)
        {
            _areButtonsEnabled = enable;
            _bypassAllButton.IsEnabled = enable;
            _deleteAllButton.IsEnabled = enable;
            _frequencyLockButton.IsEnabled = enable;
            _copyAllButton.IsEnabled = enable;
            _pasteAllButton.IsEnabled = enable;
        }

        #region UI Update Methods

        /// <summary>
        /// In the array calibration panel, only the reserved bands of every group are collected.
        /// Elsewhere, only the bands that are not reserved are collected. In both cases the result
        /// is each band's active state variable, in dictionary order.
        /// </summary>
        private List<IStateVariableItem> GetBypassParams(Dictionary<BandGroupIndex, BandGroup> bandData)
        {
            var bypassParams = new List<IStateVariableItem>();
            var bandGroup = bandData.Values.ToList();

            if (_isArrayCalibration)
            {
                foreach (BandGroup group in bandGroup)
                {
                    var reservedBands = group.ReservedBands;
                    for (int i = 0; i < reservedBands.Count; i++)
                    {
                        bypassParams.Add(reservedBands[i].PEQCurveParameters._ActiveSVI);
                    }
                }
            }
            else
            {
                foreach (BandGroup bandArray in bandGroup)
                {
                    for (int i = 0; i < bandArray.Count; i++)
                    {
                        var band = bandArray[i];
                        if (!band.IsReserved)
                        {
                            bypassParams.Add(band.PEQCurveParameters._ActiveSVI);
                        }
                    }
                }
            }

            return bypassParams;
        }

        private void BypassAll()
        {
            // Value 0 (the grey item) gives false and value 1 (the blue item) gives true.
            bool isBypassed = Convert.ToBoolean(_bypassViewModel.SelectedItem.Value);
            // With no bypass state variables the click changes nothing.
            if (_bypassViewModel.StateVariableItems.Count > 0)
            {
                foreach (var curve in _eqGraph.Channels[0].Curves)
                {
                    // In the array calibration panel every curve is affected regardless of group.
                    // Curves that are not selectable are always set inactive, whatever the button
                    // state.
                    if (curve.CompositeGuid == _selectedCompositeGuid || _eqGraph.InArrayCalibrationPanel)
                        curve.Active = curve.IsSelectable ? isBypassed : false;
                }
            }
        }

        private void DeleteAll()
        {
            // Array calibration resets every curve of the first channel as a spaced curve, without
            // a group filter. Other panels reset only the curves of the selected group.
            if (_isArrayCalibration)
            {
                foreach (var curve in _eqGraph.Channels[0].Curves)
                {
                    var parametricCurve = (TeltaNexParametricEQCurve)curve;
                    parametricCurve.ResetSpacedCurve(false);
                }
            }
            else
            {
                foreach (var curve in _eqGraph.Channels[0].Curves)
                {
                    if(curve.CompositeGuid == _selectedCompositeGuid)
                        curve.ResetCurve();
                }
            }

            if (SaveGraph != null)
                SaveGraph();
        }

        private void LockFrequency()
        {
            // IsChecked has already been toggled by the button when this runs, so the graph simply
            // copies it.
            _eqGraph.IsFrequencyLocked = _frequencyLockViewModel.IsChecked;
        }

        private void NewFilterUpdates()
        {
            SelectNextAvailableCurve();

            if (SaveGraph != null)
                SaveGraph();
        }

        private void CopyAllUpdates()
        {
            CopyFilters();
            // Paste is enabled even when CopyFilters stored nothing; PasteAllUpdates then either
            // pastes an empty list or logs a failure if the list is still null.
            _pasteAllButton.IsEnabled = true;
        }

        private void PasteAllUpdates()
        {
            if (_eqGraph == null || _eqGraph.SelectedChannel == null || _copiedFilters == null)
            {
                TelnetLog.Fail("Trying to paste without copying anything.");
                return;
            }

            // Venue curves are excluded when deciding whether the paste would overwrite anything,
            // so a channel whose only used filters are venue curves is pasted over without asking.
            var pastingOverFilters = _eqGraph.SelectedChannel.Curves.Any(curve => curve.IsFilterUsed && curve.BlockLabel.ToLower() != "venue");
            if (pastingOverFilters)
            {
                var messageBoxResult = WPFMessageBox.Show("Group EQ", "You are about to erase all filters and replace them with new ones",
                    WPFMessageBoxButtons.OKCancel);
                if (messageBoxResult == WPFMessageBoxResult.Cancel)
                    return;
            }

            var currentChannel = _eqGraph.SelectedChannel;
            // Pastes into the currently selected channel, which may differ from the channel that
            // was copied.
            UpdateCurves(currentChannel.Curves, _copiedFilters);

            if (SaveGraph != null)
                SaveGraph();
        }

        private void CopyFilters()
        {
            if (_eqGraph != null)
            {
                var currentChannel = _eqGraph.SelectedChannel;
                if (currentChannel != null && currentChannel.CurveCount > 0)
                {
                    // The existing list is reused and cleared, so a new copy replaces the old
                    // snapshot completely. A channel with no curves leaves the previous snapshot
                    // as it was.
                    if (_copiedFilters == null)
                        _copiedFilters = new List<EQCurveInfo>();
                    else
                        _copiedFilters.Clear();

                    foreach (var curve in currentChannel.Curves)
                    {
                        var parametricCurve = curve as TeltaNexParametricEQCurve;
                        if (parametricCurve != null)
                        {
                            // Only parametric curves are captured, so list positions line up with
                            // the target channel only when both channels hold the same kinds of
                            // curves.
                            _copiedFilters.Add(new EQCurveInfo(parametricCurve));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the values of one channel to the currently selected channel.
        /// Spaced curves are treated separately.
        /// </summary>
        private void UpdateCurves(TeltaNexEQCurve[] curvesToBeUpdated, List<EQCurveInfo> updatedFromCurves)
        {
            // Holds source filters that have no target yet: one that lands on a venue slot, or one
            // that lands on a slot that is not selectable. These are given to later unused source
            // slots in first-in, first-out order. Filters still queued when the loop ends are
            // dropped.
            var venueFilterQueue = new Queue<EQCurveInfo>();
            // Decided once from the target channel before any update; it switches between the
            // queue-based mapping and a plain index-to-index copy.
            var hasSpacedFilter = curvesToBeUpdated.Any(curve => curve.IsFilterUsed);

            // Pairs curves by index and stops at the shorter list. Example with a used target
            // filter present: targets [Venue, A, B] and sources [F1 used, F2 unused, F3 unused].
            // At 0, F1 is queued. At 1, F2 is unused, so A receives the queued F1. At 2, the queue
            // is empty, so B receives F3.
            for (int i = 0; i < curvesToBeUpdated.Count() && i < updatedFromCurves.Count; i++)
            {
                var toBeUpdatedCurve = curvesToBeUpdated[i];
                var curve = updatedFromCurves[i];

                if (toBeUpdatedCurve == null || curve == null)
                    continue;

                // Venue curves are compared case-insensitively and are never overwritten by a
                // paste.
                if (toBeUpdatedCurve.BlockLabel.ToLower() == VENUE.ToLower())
                {
                    if (curve.BlockLabel.ToLower() != VENUE.ToLower())
                    {
                        venueFilterQueue.Enqueue(curve);
                    }

                    continue;
                }

                if (hasSpacedFilter)
                {
                    if (curve.IsFilterUsed)
                    {
                        if (!toBeUpdatedCurve.IsSelectable)
                        { 
                            venueFilterQueue.Enqueue(curve);
                        }
                        else
                        {
                            UpdateCurve(toBeUpdatedCurve, curve);
                        }
                    }
                    else
                    {
                        if (venueFilterQueue.Count > 0)
                            UpdateCurve(toBeUpdatedCurve, venueFilterQueue.Dequeue());
                        else
                            UpdateCurve(toBeUpdatedCurve, curve);
                    }
                }
                else
                {
                    UpdateCurve(toBeUpdatedCurve, curve);
                }
            }
        }

        /// <summary>
        /// Copies Q, gain, slope, filter type, centre frequency and active state from the snapshot.
        /// It does nothing if either side is labelled venue, or if the target is not a parametric
        /// curve.
        /// </summary>
        private void UpdateCurve(TeltaNexEQCurve toBeUpdatedCurve, EQCurveInfo filterParameter)
        {
            var parametricCurve = toBeUpdatedCurve as TeltaNexParametricEQCurve;
            if (parametricCurve != null && filterParameter != null && parametricCurve.BlockLabel.ToLower() != "venue" && filterParameter.BlockLabel.ToLower() != "venue")
            {
                parametricCurve.Q = filterParameter.Q;
                parametricCurve.GainDB = filterParameter.GainDB;
                parametricCurve.Slope = filterParameter.Slope;
                parametricCurve.Filter = filterParameter.Filter;
                parametricCurve.CenterFreq = filterParameter.CenterFreq;
                parametricCurve.Active = filterParameter.IsActive;
            }
        }

        /// <summary>
        /// Claims the first unused curve of the selected channel, selects it, assigns it to the
        /// current group and gives it a small gain and a free frequency. When every curve is in
        /// use, nothing is changed, but NewFilterUpdates still raises SaveGraph.
        /// </summary>
        private void SelectNextAvailableCurve()
        {
            if (!_eqGraph.Channels.Any())
                return;

            int nextAvailableBand = GetNextAvailableBand();
            if (nextAvailableBand == -1)
                return;

            _eqGraph.SetSelectedCurve(nextAvailableBand, _eqGraph.SelectedChannelNumber, null);
            var parametricCurve = _eqGraph.SelectedCurve as TeltaNexParametricEQCurve;
            if (parametricCurve != null)
            {
                parametricCurve.CompositeGuid = _selectedCompositeGuid;
                parametricCurve.GainDB = NEW_FILTER_GAIN;
                parametricCurve.CenterFreq = GetNewFilterFrequency();
            }
        }

        private int GetNextAvailableBand()
        {
            // Returns the index of the first curve in the selected channel that is not in use, or
            // -1 when all are used.
            var bandToUpdate = _eqGraph.SelectedChannel.Curves.FirstOrDefault(curve => !curve.IsFilterUsed);
            if (bandToUpdate != null)
                return Array.IndexOf(_eqGraph.SelectedChannel.Curves, bandToUpdate);
            else
                return -1;
        }

        /// <summary>
        /// Walks roughly log-spaced frequencies from 30 Hz and returns the first one that no
        /// parametric curve in the selected channel uses exactly. The value 30 is tested twice,
        /// then each step multiplies 30 by 10 raised to 0.3, 0.6 and so on, rounded to two places:
        /// 59.86, 119.43, 238.29, 475.46, 948.68, 1892.87, 3776.80, 7535.70, 15035.60. The next
        /// step is 30000, which ends the loop and returns 1000.
        /// </summary>
        private double GetNewFilterFrequency()
        {
            var usedFilters = _eqGraph.SelectedChannel.Curves
                .Where(curve => curve is TeltaNexParametricEQCurve)
                .Select(curve => new { (curve as TeltaNexParametricEQCurve).CenterFreq });

            double audioRangeIndex = 0;
            double minFrequency = 30;
            double plotFrequency = 30;

            while (plotFrequency < FREQUENCY_RANGE_END)
            {
                // The comparison is exact, so a curve at 59.85 Hz does not block the candidate
                // 59.86.
                if (!usedFilters.Any(item => item.CenterFreq == plotFrequency))
                    return plotFrequency;

                plotFrequency = minFrequency * Math.Pow(10, audioRangeIndex);
                plotFrequency = Math.Round(plotFrequency, 2);
                audioRangeIndex += 0.3;
            }

            return DEFAULT_FREQUENCY;
        }
        #endregion
    }
}
