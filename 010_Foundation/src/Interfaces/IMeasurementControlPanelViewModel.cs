/*
 * Window view model for the measurement control panel. It holds the channel list and selected
 * channel, the smoothing and band choices, and signal generator status and level updates. It also
 * populates, captures and clears traces, and it offers four key-down handlers for the generator,
 * FindDelay, the Coh display and SwitchMsrmtStatusOnKeyDown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Caliburn.Micro;

namespace Foundation.Interfaces
{
    public interface IMeasurementControlPanelViewModel : IWindowViewModel, IViewAware, IDisposable
    {
        void ClearChannels();
        SAPI_SMOOTH SelectedSmooth { get; set; }
        ObservableCollection<IMeasurementParamViewModel> Channels { get; set; }
        IMeasurementParamViewModel SelectedChannel { get; set; }
        SAPI_BAND SelectedBand { get; set; }

        /// <summary>
        /// Generator status arrives as an ISAPICmdGeneratorGetStatus message, while the level
        /// arrives as a float.
        /// </summary>
        void UpdateSigGenStatus(ISAPICmdGeneratorGetStatus message);
        void UpdateSigGenLevel(float newValue);
        void ResetButtons();
        void ClearAllTraces();

        void TurnSignalGenOnKeyDown();
        void FindDelayOnKeyDown();
        void SwitchCohDisplayOnKeyDown();
        void SwitchMsrmtStatusOnKeyDown();
        void PopulateCaptureTraces(List<ITrace> traces);
        void CaptureTrace();
    }
}
