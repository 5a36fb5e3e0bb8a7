/*
 * A named, colored trace built on the channel base view model. Assigning new raw data rebuilds its
 * point collections. Hiding it and confirming its info dialog update the EQ tuning panel's graph,
 * and a double click renames it through the on-screen keypad.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Foundation;
using Foundation.Interfaces;
using PMComponents.Controls;
using PMComponents.ViewModels;
using Utilities;

namespace Measurement
{
    public class Trace : MeasurementChannelBaseViewModel, ITrace
    {
        #region Private members

        private DateTime _timeStamp;
        #endregion

        public Trace(IMeasurementMessageManager msrmtManager, IStateMachine stateMachine, IWindowGovernor windowGoverner, IChannelTraceInfoViewModel channelInfoViewModel,
            EQTuningPanelViewModel eqTuningPanelVM, IMeasurementSettingModel msrmtSettingsModel, string traceName, Color traceColor)
            : base(msrmtManager, msrmtSettingsModel, stateMachine, windowGoverner, eqTuningPanelVM, channelInfoViewModel)
            
        {
            GuardClause.Confirm("Trace c'tor", msrmtManager, stateMachine, eqTuningPanelVM, traceName, traceColor);

            DataCollection = new List<IDataPoint>();
            // This must be a list before any RawData assignment, because SetDataCollection clears
            // it before anything else.
            CohDataCollection = new List<IDataPoint>();
            // Fixed at construction in local time and exposed read-only through Timestamp.
            _timeStamp = DateTime.Now;
            // Color and display defaults go onto the MeasurementInfo made by the base constructor
            // before the name is set.
            Initialize(traceColor);
            ChannelInfo.Name = traceName;
            MouseDoubleClickCommand = new RelayCommand(parmam => OnMouseDoubleClick());
        }

        #region Properties

        public DateTime Timestamp
        {
            get { return _timeStamp; }
        }

        public string MsrmtChannelName { get; set; }

        public override List<IDataBlockStructure> RawData
        {
            get { return _rawData; }
            set
            {
                // Only a different list reference triggers a rebuild; editing the current list in
                // place and assigning it again changes nothing.
                if (_rawData != value)
                {
                    _rawData = value;
                    SetDataCollection();
                }
            }
        }

        public override bool IsHideGraph
        {
            get
            {
                return _isHideGraph;
            }

            set
            {
                // The EQ graph is invalidated only on an actual change, and the tuning panel must
                // be non-null when that happens.
                if (value != _isHideGraph)
                {
                    _isHideGraph = value;
                    _eqTuningPanelVM.EQGraph.InvalidateEx();
                }
            }
        }

        #endregion


        public void Dispose()
        {
        }

        public override bool OpenInfoDialog()
        {
            if (base.OpenInfoDialog())
            {
                // The trace is passed to the EQ graph together with whether RTA mode is active and
                // whether coherence blanking is enabled.
                _eqTuningPanelVM.EQGraph.SetCaptureTraceData(this, _stateMachine.IsInMode(PMMeasurementShow.RTA), _msrmtSettingsModel.IsCohBlankingEnabled);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Rename trace on mouse double click
        /// </summary>
        public void OnMouseDoubleClick()
        {
            if (null == ChannelInfo)
                return;

            string traceName = ChannelInfo.Name;
            OnScreenKeypad m_onScreenKeypad = new OnScreenKeypad(traceName, showLocationOption: true);

            var result = m_onScreenKeypad.ShowDialog();

            // A cancelled or closed keypad leaves the name unchanged; only a true result renames,
            // with surrounding whitespace trimmed.
            if (!result.HasValue || result.Value != true)
            {
                return;
            }

            ChannelInfo.Name = m_onScreenKeypad.Value.Trim();

        }
    }
}
