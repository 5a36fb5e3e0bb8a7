/*
 * Holds one selector entry: a combo view model with its label, amp class id and parameter index,
 * plus display flags that start with the separator visible and the amp type label collapsed.
 */
using System.Windows;
using Components;
using Components.ViewModels;

namespace PMComponents
{
  public class InputSourceViewModel 
  {
    public QComboViewModel ViewModel { get; private set; }
    public string AmpTypeLabel { get; set; }
    public Visibility AmpTypeVisibility { get; set; }
    public string Label { get; private set; }
    public ushort AmpClassId { get; private set; }
    public int ParamIndex { get; private set; }
    public Visibility SeparatorVisibility { get; set; }
    public InputSourceViewModel(QComboViewModel viewModel, string label, ushort ampClassId, int paramIdx)
    {
      ViewModel = viewModel;
      AmpClassId = ampClassId;
      ParamIndex = paramIdx;
      Label = label;
      SeparatorVisibility = Visibility.Visible;
      AmpTypeVisibility = Visibility.Collapsed;
    }
  }
}
