  using System.Windows;
  using System.Windows.Controls.Primitives;

  namespace PMComponents
{
  using System.Windows.Controls;
  

  /// <summary>
  /// Interaction logic for TestReportListView.xaml
  /// </summary>
  public partial class TestReportListView : UserControl
  {
    const int IDColumnMinWidth = 30;
    const int IDColumnMaxWidth = 90;
    const int ChannelColumnMinWidth = 30;
    const int ChannelColumnMaxWidth = 90;
    const int CircuitColumnMinWidth = 200;
    const int CircuitColumnMaxWidth = 600;
    const int ImpedanceColumnMinWidth = 150;
    const int ImpedanceColumnMaxWidth = 300;
    /// <summary>
    /// Each pair bounds one report column, in pixels, during user resizing.
    /// </summary>
    public TestReportListView()
    {
      var circuitvm = new TestReportViewModel();
      DataContext = circuitvm;
      InitializeComponent();
      // handledEventsToo is needed because the column header thumb marks DragDelta as handled
      // before it bubbles here.
      AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(this.Thumb_DragDelta), handledEventsToo: true);
    }
    
    private void Button_Click(object sender, RoutedEventArgs e)
    {
      TestReportViewModel.CircuitTestReport.Clear();
    }

    private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
    {
      Thumb thumb = e.OriginalSource as Thumb;
      if (thumb == null)
      {
        return;
      }

      GridViewColumnHeader header = thumb.TemplatedParent as GridViewColumnHeader;
      string column = string.Empty;

      if (header == null)
      {
        return;
      }

      //This section gets the column text of the column being manipulated by the user.
      #region grab_column_name
      foreach (var p in header.Column.Header.GetType().GetProperties())
      {
        if (p.Name == "Text")
        {
          var objectvar = p.GetValue(header.Column.Header, null);
          column = objectvar.ToString();
          break;
        }
      }
      #endregion

      ///_ID Label min and max. Called by naming convention specifically because the columns
      /// were defined last minute. 

      #region _ID_column_boundaries
      if (column.Contains("ID"))
      {
        if (header.Column.ActualWidth < IDColumnMinWidth)
        {
          header.Column.Width = IDColumnMinWidth;
        }
        else if (header.Column.ActualWidth > IDColumnMaxWidth)
        {
          header.Column.Width = IDColumnMaxWidth;
        }
      }
      #endregion

      ///_Channel Label min and max. Called by naming convention specifically because the columns
      /// were defined last minute. 

      #region _CHANNEL_column_boundaries
      else if (column.Contains("Channel"))
      {
        if (header.Column.ActualWidth < ChannelColumnMinWidth)
        {
          header.Column.Width = ChannelColumnMinWidth;
        }
        else if (header.Column.ActualWidth > ChannelColumnMaxWidth)
        {
          header.Column.Width = ChannelColumnMaxWidth;
        }
      }
      #endregion

      ///_CIRCUIT Label min and max. Called by naming convention specifically because the columns
      /// were defined last minute. 

      #region _CIRCUIT_column_boundaries
      else if (column.Contains("Circuit"))
      {
        if (header.Column.ActualWidth < CircuitColumnMinWidth)
        {
          header.Column.Width = CircuitColumnMinWidth;
        }

        else if (header.Column.ActualWidth > CircuitColumnMaxWidth)
        {
          header.Column.Width = CircuitColumnMaxWidth;
        }
      }
      #endregion

      ///_Impedance Label min and max. Called by naming convention specifically because the columns
      /// were defined last minute. 

      #region _IMPEDANCE_column_boundaries
      else if (column.Contains("Impedance Measured"))
      {
        if (header.Column.ActualWidth < ImpedanceColumnMinWidth)
        {
          header.Column.Width = ImpedanceColumnMinWidth;
        }

        if (header.Column.ActualWidth > ImpedanceColumnMaxWidth)
        {
          header.Column.Width = ImpedanceColumnMaxWidth;
        }
      }
      #endregion
    }
  }
}
