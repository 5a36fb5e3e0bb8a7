namespace PMComponents
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Foundation;
  using Foundation.Interfaces;
  using TELTANEX.VALRIBEX.Storage;
  using TELTANEX.VALRIBEX.Storage.Interfaces;
  using PMComponents.Interfaces;
  using Utilities;

  /// <summary>
  /// This class decides which speaker tunings have to be resent after the presets mode is left. It
  /// does this by saving the tuning data of the container view models when the mode is entered and
  /// comparing it when the mode is left. This class implements the State Machine's IHaveDefaultState
  /// and IHandleModeChanged interfaces, as well as IDependency, and derives from NotificationBase.
  /// </summary>
  public class SpeakerTuningMediator : NotificationBase, ISpeakerTuningMediator, IHaveDefaultState, IDependency, IDisposable, IHandleModeChanged<IModeChangedMessage>
  {
    private readonly IStateMachine _stateMachine;
    private readonly IActiveDocumentTracker _activeDocumentTracker;
    private readonly Dictionary<ISpeakerCollectionBaseViewModel, SpeakerTuningData> _previousContainerData;
    private string _diagnosticText;

    public SpeakerTuningMediator(IStateMachine stateMachine, IActiveDocumentTracker activeDocumentTracker)
    {
      GuardClause.Confirm("SpeakerTuningMediator argument null", stateMachine, activeDocumentTracker);      
      _stateMachine = stateMachine;
      _stateMachine.Subscribe(this, PMOfflineDesign.Presets);
      _activeDocumentTracker = activeDocumentTracker;
      _previousContainerData = new Dictionary<ISpeakerCollectionBaseViewModel, SpeakerTuningData>();
    }

    /// <summary>
    /// Before any tuning data is sent, this property may be checked. It's a way of checking to see if
    /// there are circuits that require tuning data. This needs to be done as a delayed step so that
    /// we know the current state of speaker presets. This property also handles the case where a user
    /// has try to change state but hasn't assigned a speaker tuning to a bandpass.
    /// </summary>
    public bool HasOldTuningData
    {
      // This returns false while in presets mode, because tunings are still being edited and
      // sending them then would be early.
      get
      {
        //if currently assigning tunings don't bother sending
        if (_stateMachine.IsInMode(PMOfflineDesign.Presets))
        {
          return false;
        }

        foreach (var speakerContainer in GetSpeakerCircuitContainers())
        {
          if (speakerContainer.CircuitGridModel.TuningData.Dirty != TuningDataStatus.None ||
            NeedsPreset(speakerContainer))
          {
            return true;
          }
        }

        return false;
      }
    }

    /// <summary>
    /// This marks every container Forced only after the user confirms. UpdatePresets later turns
    /// Forced into a forced send.
    /// </summary>
    public void SetTuningDataOld()
    {
      WPFMessageBoxResult result = WPFMessageBox.Show("Force Resend Speaker Tunings",
        "Resending speaker tunings will reset all tunings, calibrations and delays set in online modes.\n" +
        "Do you want to proceed?", WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Warning);

      if (result == WPFMessageBoxResult.Yes)
      {
        foreach (var speakerContainer in GetSpeakerCircuitContainers())
        {
          speakerContainer.CircuitGridModel.TuningData.Dirty = TuningDataStatus.Forced;
        }
      }
    }

    public string DiagnosticText
    {
      get
      {
        return _diagnosticText;
      }

      set
      {
        _diagnosticText = value;
        this.OnPropertyChanged(m => m.DiagnosticText);
      }
    }

    /// <summary>
    /// This clears any snapshots left from an unfinished presets session, so the next entry starts
    /// from an empty dictionary as SaveSpeakerTuningData expects.
    /// </summary>
    public void RevertToDefault()
    {
      DiagnosticText = string.Empty;
      if (_previousContainerData != null)
      {
        _previousContainerData.Clear();
      }
    }

    /// <summary>
    /// This runs on leaving presets mode. Each non-generic container gets SendFlag Forced when
    /// forced or missing a preset, UnpresetDirty when its data differs from the snapshot, and None
    /// otherwise. The flags are set before SendPresetsToContainers reads them.
    /// </summary>
    private void UpdatePresets()
    {
      var updatedContainers = new List<ISpeakerCollectionBaseViewModel>();
      var allContainers = GetSpeakerCircuitContainers();

      foreach (var viewModel in allContainers)
      {
        if (!viewModel.IsGeneric)
        {
          var currentData = viewModel.CircuitGridModel.TuningData;
          // The indexer throws if no snapshot was taken on entering presets mode, so every
          // non-generic container present at leave time must have been saved on entry.
          var originalData = _previousContainerData[viewModel];

          currentData.SendFlag = TuningDataStatus.None;

          if ((currentData.Dirty == TuningDataStatus.Forced) || NeedsPreset(viewModel))
          {
            currentData.SendFlag = TuningDataStatus.Forced;
          }
          else if (!currentData.Equals(originalData) || (currentData.Dirty == TuningDataStatus.UnpresetDirty))
          {
            currentData.SendFlag = TuningDataStatus.UnpresetDirty;
          }

          if (currentData.SendFlag != TuningDataStatus.None)
          {
            updatedContainers.Add(viewModel);
          }

          // Dirty is reset and the snapshot disposed and removed, so a later session starts clean.
          currentData.Dirty = TuningDataStatus.None;
          originalData.Dispose();
          _previousContainerData.Remove(viewModel);
        }
      }
      
      var preseUtility = new SendPresetsUtility();
      preseUtility.SendPresetsToContainers(updatedContainers);

      //if the generic speaker has changed then pass the data down to each of the individual generic speakers
      foreach (var viewModel in allContainers)
      {
        if (viewModel.IsGeneric)
        {
          var currentData = viewModel.CircuitGridModel.TuningData;
          // A generic container pushes its settings down only when GenericStatus is set, and the
          // flag is then set true again for the next pass.
          if (currentData.GenericStatus)
          {
            viewModel.CircuitGridModel.SendGenericSpeakerSettings();
          }

          currentData.GenericStatus = true;
        }
      }

      //make sure we have the correct limiter enabled for enabled racks
      {
        // Each rack node is collected once, however many bandpasses point at it, so
        // FixLimiterEnable runs once per node.
        var changed = new List<Node>();

        //loop through all the speaker contents
        foreach (var viewModel in allContainers)
        {
          foreach (var circuit in viewModel.CircuitGridModel.GetCircuits())
          {
            foreach (var bandpass in circuit.Bandpasses)
            {
              var bp = bandpass.AssociatedBandpass as RackBandpass;
              if (bp != null)
              {
                IChannelData channelData = bp;
                var node = NodeCollectionManager.Instance.GetNodeByKey(channelData.DeviceKey) as Node;

                if (!changed.Contains(node))
                {
                  changed.Add(node);
                }
              }
            }
          }
        }

        //Fix the limiters as necessary
        changed.ForEach(nn => nn.FixLimiterEnable());
      }
    }

    private void SaveSpeakerTuningData()
    {
      // The dictionary is expected to be empty here. Clear still runs afterwards so a leftover
      // snapshot cannot make Add throw on a duplicate key.
      TelnetLog.Assert(_previousContainerData.Count == 0);

      _previousContainerData.Clear();
      foreach (var viewModel in GetSpeakerCircuitContainers())
      {
        // A copy is stored so that later edits to the live tuning data do not change the snapshot
        // used for comparison.
        _previousContainerData.Add(viewModel, new SpeakerTuningData(viewModel.CircuitGridModel.TuningData));
        viewModel.CircuitGridModel.TuningData.UpdateSpeakerInfo((ISendSpeakerTuning)viewModel.CircuitGridModel, (IHaveICircuits)viewModel.CircuitGridModel);
      }
    }

    /// <summary>
    /// This is true when any bandpass has an associated preset with no PresetInfo. A bandpass with
    /// no associated preset does not count.
    /// </summary>
    private bool NeedsPreset(ISpeakerCollectionBaseViewModel viewModel)
    {
      foreach (SpeakerCircuit circuit in viewModel.CircuitGridModel.GetCircuits())
      {
        foreach (SpeakerBandpass bandpass in circuit.Bandpasses)
        {
          IBandpass preset = bandpass.AssociatedBandpass;
          if (preset != null && preset.PresetInfo == null)
          {
            return true;
          }
        }
      }

      return false;
    }

    public void Dispose()
    {
      if (_previousContainerData != null)
      {
        _previousContainerData.Clear();
      }
    }

    /// <summary>
    /// Handles all the state changes involving modes.
    /// </summary>
    /// <param name="message">Message from the state machine.</param>
    public void Handle(IModeChangedMessage message)
    {
      // The busy state is set for every mode message, including ones for other modes that do
      // nothing here.
      BusyState.SetBusy();

      if (message is IModeEnteredMessage && message.CallingMode.Equals(PMOfflineDesign.Presets))
      {
        SaveSpeakerTuningData();
      }
      else if (message is IModeLeavingMessage && message.CallingMode.Equals(PMOfflineDesign.Presets))
      {
        UpdatePresets();
      }
    }

    /// <summary>
    /// Gets all containers in the document. This function is needed to call functions required for loading
    /// and unloading other modes.
    /// </summary>
    /// <returns>An enumeration containing all containers in the active document.</returns>
    private IEnumerable<ISpeakerCollectionBaseViewModel> GetSpeakerCircuitContainers()
    {
      // This returns an empty list instead of null when there is no active venue, so callers can
      // always enumerate.
      if ((_activeDocumentTracker != null) && (_activeDocumentTracker.ActiveDocument != null))
      {
        var venue = _activeDocumentTracker.ActiveDocument as IPMVenueViewModel;

        if (venue != null)
        {
          var containers = venue.GetElements<ISpeakerCollectionBaseViewModel>();

          if (containers != null)
          {
            return containers.Cast<ISpeakerCollectionBaseViewModel>();
          }
        }
      }

      return new List<ISpeakerCollectionBaseViewModel>();
    }
  }
}
