namespace PMComponents
{
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.Windows.Data;

  public class TestReportViewModel : INotifyPropertyChanged
  {
    private CircuitImpedanceData _selectedCircuit;
    /// <summary> The observable collection that is bound to the list view.
    /// </summary>
    public static ObservableCollection<CircuitImpedanceData> _circuitData = new ObservableCollection<CircuitImpedanceData>();

    public static ObservableCollection<CircuitImpedanceData> CircuitTestReport
    {
      get
      {
        return _circuitData;
      }

      set
      {
        // A null assignment is ignored, so the collection is never null. A new collection is not
        // announced, so bindings keep the old instance.
        if (value != null)
        {
          _circuitData = value;
          ICollectionView collection = CollectionViewSource.GetDefaultView(_circuitData);
          if (collection != null)
          {
            collection.Refresh();
          }
        }
      }
    }

    public CircuitImpedanceData SelectedCircuit
    {
      get
      {
        return _selectedCircuit;
      }

      set
      {
        if (value != _selectedCircuit)
        {
          _selectedCircuit = value;
          NotifyPropertyChanged("SelectedCircuit");
        }
      }
    }
    /// <summary>
    /// Raises PropertyChanged for the given property.
    /// </summary>
    private void NotifyPropertyChanged(string data)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(data));
      }
    }
    /// <summary>
    /// Raised when a property of the class changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;
  }
}
