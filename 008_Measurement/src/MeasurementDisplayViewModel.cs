using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Measurement.Messages;
using Controls;
using Infragistics.Windows.DockManager;
using PMComponents.Interfaces;
using PMComponents.ViewModels;
using Utilities;

namespace Measurement
{
    /// <summary>
    /// View Model for the Measurement Screen area
    /// </summary>
    public class MeasurementDisplayViewModel : AuxiliaryScreen, IMeasurementDisplayViewModel, IHandle<ClearMsrmtGraph>
    {
        #region [ Private Variables ]

        private readonly IWindowRemote _remote;
        private readonly IEventAggregator _events;
        private readonly INodeAggregator _nodeAggregator;
        private readonly ICommonRemoteFactory _commonRemoteFactory;
        private readonly IWindowGovernor _windowGovernor;
        private readonly IStateMachine _stateMachine;
        private IMeasurementMessageManager _msrmtManager;
        private ISAPIConnectionManager _commManager;
        private EQTuningPanelViewModel _eqTuningPanelVM;


        #endregion

        #region [ C'Tor ]

        public MeasurementDisplayViewModel(IEventAggregator events, INodeAggregator nodeAggregator,
                                           IStateMachine stateMachine, ICommonRemoteFactory commonRemoteFactory,
                                           IWindowGovernor windowGovernor, IMeasurementMessageManager msrmtManager,
                                           ISAPIConnectionManager commManager, IEQTuningPanelViewModel eqTuningPanelVM)
        {
            GuardClause.Confirm("Measurement ControlPanel ViewModel", events, nodeAggregator, stateMachine,
                commonRemoteFactory, windowGovernor, msrmtManager, commManager, eqTuningPanelVM);

            _events = events;
            _nodeAggregator = nodeAggregator;
            _stateMachine = stateMachine;
            _commonRemoteFactory = commonRemoteFactory;
            _windowGovernor = windowGovernor;
            _msrmtManager = msrmtManager;
            _commManager = commManager;
            DisplayName = "Measurement";

            //store reference to IEQTuningPanelViewModel as EQTuningPanelViewModel to have access to ApplyValuesCommand property; required by MeasurementDisplayControl.xaml.cs
            _eqTuningPanelVM = eqTuningPanelVM as EQTuningPanelViewModel;

            //Create my remote controller
            _remote = commonRemoteFactory.CreateRemote(() => this);            
            _events.Subscribe(this);
            // The cast above yields null when the injected panel is not an EQTuningPanelViewModel,
            // and this line would then throw even though the guard clause passed.
            _eqTuningPanelVM.IsEnabled = true;

            //initialize chart values
            Data = new ObservableCollection<IDataPoint>();
        }

        #endregion

        #region [ Public Properties ]

        /// <summary>
        /// Returns a reference to IEQTuningPanelViewModel as type EQTuningPanelViewModel to access its ApplyValuesCommand property
        /// </summary>
        public EQTuningPanelViewModel EQPanelVM { get { return _eqTuningPanelVM; } }
   
        /// <summary>
        /// Somewhat unnecessary to dispose of VM's so no need to implement. Needed to satisfy IViewModel interface
        /// </summary>
        public void Dispose()
        {     
        }

        /// <summary>
        /// The Remote Control that is used to allow Window based actions (Like closing a screen)
        /// </summary>
        public IWindowRemote Remote => _remote;

        /// <summary>
        /// The default screen settings
        /// </summary>
        public DockManagerSettings DefaultDisplaySettings => 
            new DockManagerSettings(true, PaneLocation.Unpinned, true, true, false, false, false, false);

        /// <summary>
        /// The order enum
        /// </summary>
        public DocumentOrderOptions DockOrder => DocumentOrderOptions.Normal;

        /// <summary>
        /// Bool stating if the Document replaces previous doc
        /// </summary>
        public bool ReplacesViewsOfSameOrder => false;

        /// <summary>
        /// The associated element key
        /// </summary>
        public IVenueElementKey AssociatedElementKey => null;

        /// <summary>
        /// Data for the chart.
        /// </summary>
        public ObservableCollection<IDataPoint> Data { get; set; }

        /// <summary>
        /// Updates the graph with measurement data.
        /// </summary>
        /// <param name="newData">List of IDataPoint containing the measurement data.</param>
        public void UpdateData(List<IDataPoint> newData)
        {
            //insert data points to display new graph
            if (Data.Count == newData.Count)
            {
                // Same point count: only the Y values are copied into the existing points, so the
                // chart keeps its point objects and X positions and avoids rebuilding the series.
                for (var i = 0; i < newData.Count; i++)
                {
                    Data[i].Y = newData[i].Y;
                }
            }
            else
            {
                // Count changed: the collection is rebuilt from the new points, which raises one
                // Reset and one Add per point on the bound chart.
                Data.Clear();
                newData.Apply(d => Data.Add(d));
            }
            // Data is set once in the constructor and never replaced, so this extra notification
            // just prompts bindings that watch the property itself to refresh.
            NotifyOfPropertyChange(() => Data);
        }

        /// <summary>
        /// Caliburn - Handle for Selected Measurement Clear from Library event
        /// </summary>
        /// <param name="message">The ClearMsrmtGraph event</param>
        public void Handle(ClearMsrmtGraph message)
        {
            // A null message leaves the graph as it is; any other ClearMsrmtGraph empties it,
            // whatever it carries.
            if (message == null)
                return;
            Data.Clear();
            NotifyOfPropertyChange(() => Data);
        }

        #endregion
    }

}
