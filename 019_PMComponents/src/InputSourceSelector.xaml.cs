/*
 * Builds the view models behind the input source selector from the associated bandpasses of the
 * given circuits. Each distinct pair of amp class id and parameter index gets one combo view
 * model, and later state variables with the same pair are attached to it rather than duplicated.
 * After building, the last entry's separator is hidden, and an amp type label is shown at each
 * class change when entries span more than one class run. If nothing was associated, a text
 * message is set for one model-name case, and Dispose releases every combo view model.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Components;
using Components.ViewModels;
using Foundation;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Storage;
using PMComponents.Interfaces;
using Utilities;

namespace PMComponents
{
  /// <summary>
  ///   Interaction logic for InputSourceSelector.xaml
  /// </summary>
  public partial class InputSourceSelector : IDisposable
  {
    /// <summary>
    /// Parameter index -1 marks the extra entry added for one amp class, whose first two items are
    /// relabeled afterward; parameter indexes from the source data start at 0.
    /// </summary>
    private const int VdriveIndex = -1;
    private readonly HouseOrientation _houseOrientation;

    public ICircuitableContainerViewModel Container { get; private set; }
    public List<InputSourceViewModel> ViewModels { get; private set; }
    public bool HasAssociation { get; private set; }
    /// <summary>
    /// View models are built before InitializeComponent; CheckForAnalogSpeaker runs last and writes
    /// to _textBox only when that field is non-null.
    /// </summary>
    public InputSourceSelector(ICircuitableContainerViewModel container, List<ICircuit> circuits, HouseOrientation houseOrientation)
    {
      _houseOrientation = houseOrientation;
      Container = container;
      ViewModels = new List<InputSourceViewModel>();
      HasAssociation = false;
      CreateInputSourceViewModels(circuits);
      InitializeComponent();
      CheckForAnalogSpeaker(circuits);
    }

    public int SurfaceScale
    {
      get { return 1; }
    }

    private void CreateInputSourceViewModels(IEnumerable<ICircuit> circuits)
    {
      foreach (ICircuit cd in circuits)
      {
        foreach (IBandpass bp in cd.Bandpasses)
        {
          if (bp.IsAssociated)
          {
            var dta = bp.AssociatedBandpass as IChannelData;
            if (dta != null)
            {
              // Bandpasses whose device key maps to no Node are skipped.
              var node = NodeCollectionManager.Instance.GetNodeByKey(dta.DeviceKey) as Node;
              if (node == null)
                continue;
              ushort ampClassId = node.ClassID;
              // For this class id an extra entry is added from a fixed object and state variable
              // on the first virtual device, under VdriveIndex; several bandpasses on such amps
              // share that one entry through AttachViewModel.
              if (ampClassId == 0x8c)
              {
                TELTANEX.VALRIBEX.Storage.Object obj = node.VirtualDevices[0].Objects[0x210000];
                StateVariable sv = obj.StateVariables[30];
                StateVariableItem svi = new StateVariableItem(sv);
                //"AES Mode"
                AttachViewModel(svi, ampClassId, VdriveIndex, "AES Mode");
              }

              PMAmplifierSVTableBasic.InputSourceData data = PMAmplifierSVTableBasic.GetInputSourceData(dta.DeviceKey, dta.ChannelNumber);
              if (data != null)
              {
                // Each pair supplies a state variable and its label, and its position becomes the
                // parameter index, so the nth pair from every amp of one class merges into one
                // view model.
                for (int idx = 0; idx < data.Pairs.Length; idx++)
                {
                  var SVLabelPair = data.Pairs[idx];
                  AttachViewModel(new StateVariableItem(SVLabelPair.Key), ampClassId, idx, SVLabelPair.Value);
                }
              }
            }
          }
        }
      }
    
      //  hide the last separator
      if (ViewModels.Count > 0)
      {
        ViewModels[ViewModels.Count - 1].SeparatorVisibility = Visibility.Collapsed;
      }

      // The count rises whenever the class id differs from the previous entry, so A,A,B counts 2
      // but A,B,A counts 3; a class id of 0 at the start is not counted.
      ushort lastAmpClassId = 0x00;
      int numberofAmpsWithParameters = 0;
      foreach (InputSourceViewModel ism in ViewModels)
      {
        if (ism.AmpClassId != lastAmpClassId)
        {
          numberofAmpsWithParameters++;
          lastAmpClassId = ism.AmpClassId;
        }

        // Assumes the VdriveIndex combo holds at least two items, which are relabeled for display.
        if (ism.ParamIndex == VdriveIndex)
        {
          ism.ViewModel.Items[0].Display = "XLR";
          ism.ViewModel.Items[1].Display = "VDrive";
        }
      }

      // Amp type labels appear only when more than one run was counted, and each label goes on the
      // first entry of a run.
      if (numberofAmpsWithParameters > 1)
      {
        lastAmpClassId = 0x00;
        foreach (InputSourceViewModel ism in ViewModels)
        {
          if (ism.AmpClassId != lastAmpClassId)
          {
            ism.AmpTypeLabel = AmpLabel(ism.AmpClassId);
            ism.AmpTypeVisibility = Visibility.Visible;
            lastAmpClassId = ism.AmpClassId;
          }
        }
      }
    }

    /// <summary>
    /// Matches by amp class and parameter index; on a match it attaches the state variable only if
    /// an equal SV is not already present, and otherwise it creates a new combo entry, so
    /// HasAssociation turns true on the first creation.
    /// </summary>
    private void AttachViewModel(StateVariableItem theSVI, ushort ampClassId, int paramIdx, string label)
    {
      var existing = ViewModels.Find(mm => mm.AmpClassId == ampClassId && mm.ParamIndex == paramIdx);
      if (existing != null)
      {
        //  only potentially add the new state variable if they don't already have it
        //  - I.E. there are more than one bandpass comprising a particular launch amp
        var existingSV = existing.ViewModel.StateVariableItems.Find(ss => ss.SV.Equals(theSVI.SV));
        if (existingSV == null)
        {
          existing.ViewModel.Attach(theSVI);
        }
      }
      else
      {
        var vm = new QComboViewModel(new QMultiParameterModel {}) {
          Size      = new Size(double.NaN, double.NaN),
          Foreground = System.Windows.Media.Brushes.WhiteSmoke
        };
        vm.Attach(theSVI);
        var ism = new InputSourceViewModel(vm,label, ampClassId, paramIdx);
        ViewModels.Add(ism);
        HasAssociation = true;
      }
    }

    /// <summary>
    /// Class ids not listed here fall back to the generic label.
    /// </summary>
    private string AmpLabel(ushort ampClassId)
    {
      switch (ampClassId)
      {
        case 0x4c:
          return "I-Tech HD Series";
        case 140:
          return "I-Tech 4x3500HD";
      }

      return "Drive Pack";
    }
    /// <summary>
    /// Does nothing once any view model exists; otherwise it inspects only the first circuit's
    /// first bandpass and sets the message when that node's model string ends with "AN".
    /// </summary>
    private void CheckForAnalogSpeaker(List<ICircuit> circuits)
    {
      if (!HasAssociation)
      {
        if (circuits.Count > 0 && circuits[0] != null)
        {
          var circuit = circuits[0];
          if (circuit.Bandpasses.Count > 0 && circuit.Bandpasses[0] != null)
          {
            var bp = circuit.Bandpasses[0];
            if (bp.IsAssociated)
            {
              var dta = bp.AssociatedBandpass as IChannelData;
              if (dta != null)
              {
                var node = NodeCollectionManager.Instance.GetNodeByKey(dta.DeviceKey) as Node;
                if (node != null && node.Model != null && node.Model.EndsWith("AN"))
                {
                  if (_textBox != null)
                    _textBox.Text = "Analog Input Source";
                }
              }
            }
          }
        }
      }
    }
    /// <summary>
    /// Disposes each combo view model but leaves the ViewModels list itself uncleared.
    /// </summary>
    public void Dispose()
    {
      foreach (InputSourceViewModel ivm in ViewModels)
      {
        QMultiParameterViewModel svm = ivm.ViewModel;
        svm.Dispose();
      }
    }
  }
}
