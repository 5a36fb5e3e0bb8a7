/*
 * Event data for a composite selection change: parent, selected composite and a validity flag.
 */
using System;
using TELTANEX.VALRIBEX.Controls;
using Utilities;

namespace PMComponents.Interfaces
{
  public class CompositeSelectionChangedEventArgs : EventArgs
  {
    public Composite ParentComposite { get; set; }
    public Composite SelectedComposite { get; set; }
    public bool IsValidSelectedComposite { get; set; }
  }
}
