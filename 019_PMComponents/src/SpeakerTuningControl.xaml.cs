/*
 * SpeakerTuningControl is the code-behind for a speaker tuning view bound to a circuit container
 * view model. It works on that view model's tuning data. When the top box is powered, it listens
 * to a static version-change event and refreshes the speaker info on each change. Dispose removes
 * that handler. Selection changes copy the tuning data into aliased view models, and a visibility
 * change asks the parent container to refresh.
 */
namespace PMComponents
{
  using System;
  using Foundation;
  using Foundation.Extensions;
  using TELTANEX.VALRIBEX.Storage;
  using TELTANEX.VALRIBEX.Storage.Interfaces;
  using PMComponents.Interfaces;
  using PMComponents.Views;
  using Utilities;

  public partial class SpeakerTuningControl : IDisposable
  {
    private readonly ICircuitableContainerViewModel _viewModel;
    private readonly SpeakerTuningData _data;

    public SpeakerTuningControl(ICircuitableContainerViewModel container)
    {
      _viewModel = container;
      _data = _viewModel.CircuitGridModel.TuningData;

      // The DataContext is set before InitializeComponent, so bindings in the XAML resolve against
      // the view model as soon as they are created.
      DataContext = _viewModel;
      InitializeComponent();

      if (_data.TopBox.IsPowered)
      {
        // The static event keeps a reference to this control until Dispose removes the handler
        // under the same IsPowered check.
        DPDAVersionChanger.VersionChangeEvent += DPDAVersionChanged;
      }
    }

    public bool AlwaysLaunchAsPopUp
    {
      get
      {
        // Choosing any one of the three crossover types is enough to make this true.
        return _data.CrossoverChoices.Contains(Crossover.GLL) ||
               _data.CrossoverChoices.Contains(Crossover.KF1) ||
               _data.CrossoverChoices.Contains(Crossover.KF2);
      }
    }

    public void Dispose()
    {
      if (_data.TopBox.IsPowered)
      {
        DPDAVersionChanger.VersionChangeEvent -= DPDAVersionChanged;
      }
    }

    private void SendDataAcrossAliases(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      foreach (var viewModel in _viewModel.GetAliasedViewModels())
      {
        // Skips this control's own view model and any alias whose data already equals this data.
        if ((viewModel != _viewModel) && !viewModel.CircuitGridModel.TuningData.Equals(_data))
        {
          viewModel.CircuitGridModel.TuningData.CopyAliasData(_data);
        }
      }
    }

    private void StackPanel_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
    {
      if (IsLoaded && (bool)e.NewValue)
      {
        var speakerControl = VisualTreeUtility.TryFindParent<CircuitContainer>(this);
        if (speakerControl != null)
        {
          // BeginInvoke queues the refresh on the dispatcher instead of running it inside the
          // visibility-change callback.
          Dispatcher.BeginInvoke(new Action(speakerControl.Refresh));
        }
      }
    }

    private void DPDAVersionChanged()
    {
      ISendSpeakerTuning speakerTuningSender = _viewModel as ISendSpeakerTuning;
      IHaveICircuits circuitableContainer = _viewModel as IHaveICircuits;

      // The update runs only when the view model implements both interfaces; otherwise the version
      // change is ignored.
      if ((speakerTuningSender != null) && (circuitableContainer != null))
      {
        _data.UpdateSpeakerInfo(speakerTuningSender, circuitableContainer);
      }
    }
  }
}
