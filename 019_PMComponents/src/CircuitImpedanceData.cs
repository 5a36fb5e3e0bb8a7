namespace PMComponents
{
  using System.ComponentModel;
  using Utilities;

  public class CircuitImpedanceData : INotifyPropertyChanged
  {
    const int LowImpedanceLimit = 2;
    const int HighImpedanceLimit = 50;
    private int _id;
    private int _channelNum;
    private string _circuitName;
    private double _impedance;

    #region _Properties

    /// <summary>
    /// ID holds the number that identifies the circuit row in the report.
    /// </summary>
    public int ID
    {
      get
      {
        return _id;
      }

      set
      {
        _id = value;
        NotifyPropertyChanged("ID");
      }
    }

    /// <summary>
    /// ChannelNum holds the channel the circuit is assigned to.
    /// </summary>
    public int ChannelNum
    {
      get
      {
        return _channelNum;
      }

      set
      {
        _channelNum = value;
        NotifyPropertyChanged("ChannelNum");
      }
    }

    /// <summary>
    /// CircuitName holds the name of the circuit.
    /// </summary>
    public string CircuitName
    {
      get
      {
        return _circuitName;
      }

      set
      {
        _circuitName = value;
        NotifyPropertyChanged("CircuitName");
      }
    }

    /// <summary>
    /// Impedance holds the measured impedance of the circuit.
    /// </summary>
    public double Impedance
    {
      get
      {
        return _impedance;
      }

      set
      {
        _impedance = value;
        NotifyPropertyChanged("Impedance");
        // ImpedanceOutOfRange is derived from Impedance, so its change is raised here as well to
        // update the red highlight.
        NotifyPropertyChanged("ImpedanceOutOfRange");
      }
    }

    /// <summary>
    /// True when the measured impedance lies outside the range of 2 to 50 ohms.
    /// </summary>
    public bool ImpedanceOutOfRange
    {
      get
      {
        // The limits are exclusive. For example, 2.0 and 50.0 are in range, while 1.9 and 50.1 are
        // out of range.
        return (Impedance < LowImpedanceLimit || Impedance > HighImpedanceLimit);
      }
    }

    #endregion
    /// <summary>
    /// Two entries are equal when their ID, channel and circuit name match.
    /// </summary>
    public override bool Equals(object obj)
    {
      CircuitImpedanceData compareToObject = obj as CircuitImpedanceData;
      if (compareToObject != null)
      {
        var idCompare = ID;
        if (idCompare.Equals(compareToObject.ID))
        {
          if (ChannelNum.Equals(compareToObject.ChannelNum))
            return string.Equals(CircuitName, compareToObject.CircuitName);
        }
      }
      return false;
    }

    /// <summary>
    /// The hash code is per instance while Equals compares values, so equal entries may fall into
    /// different buckets in hashed collections.
    /// </summary>
    public override int GetHashCode()
    {
      return base.GetHashCode();
    }
    /// <summary>
    /// Raises PropertyChanged so that the bound view is updated.
    /// </summary>
    private void NotifyPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    public event PropertyChangedEventHandler PropertyChanged;
  }
}
