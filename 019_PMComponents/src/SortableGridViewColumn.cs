namespace PMComponents
{
  using System;
  using System.ComponentModel;
  using System.Windows;
  using System.Windows.Controls;

  public class SortableGridViewColumn : GridViewColumn
  {
    #region Dependency Properties
    public static readonly DependencyProperty SortPropertyNameProperty =
        DependencyProperty.Register(
        "SortPropertyName",
        typeof(string),
        typeof(SortableGridViewColumn),
        new UIPropertyMetadata(""));

    /// <summary>
    /// A NaN default turns off clamping, because every comparison with NaN is false.
    /// </summary>
    public static readonly DependencyProperty MinWidthProperty =
        DependencyProperty.Register(
        "MinWidth",
        typeof(double),
        typeof(SortableGridViewColumn),
        new PropertyMetadata(double.NaN));

    public static readonly DependencyProperty MaxWidthProperty =
        DependencyProperty.Register(
        "MaxWidth",
        typeof(double),
        typeof(SortableGridViewColumn),
        new PropertyMetadata(double.NaN));
    #endregion
    // GridViewColumn has no Width changed event, so OnPropertyChanged is used to watch the Width
    // dependency property.
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);
      if (e.Property == GridViewColumn.WidthProperty)
        OnWidthChanged(this, EventArgs.Empty);
    }
    /// <summary> Delegate that is called when width changed</summary>  
    private void OnWidthChanged(object sender, EventArgs e)
    {
      GridViewColumn column = sender as GridViewColumn;
      if (column != null)
      {
        // The minimum is checked first, so when MinWidth is greater than MaxWidth the maximum
        // wins.
        if (column.Width < MinWidth)
          column.Width = MinWidth;
        if (column.Width > MaxWidth)
          column.Width = MaxWidth;
      }
    }

    #region Properties
    /// <summary> Gets or sets the SortPropertyName value</summary>  
    public string SortPropertyName
    {
      get { return (string)GetValue(SortPropertyNameProperty); }
      set { SetValue(SortPropertyNameProperty, value); }
    }

    /// <summary> This property is for adding a minimum width to a grid view column. </summary>
    public double MinWidth
    {
      get { return (double)GetValue(MinWidthProperty); }
      set { SetValue(MinWidthProperty, value); }
    }
    /// <summary> This property is for adding a maximum width to a grid view column. </summary>  
    public double MaxWidth
    {
      get { return (double)GetValue(MaxWidthProperty); }
      set { SetValue(MaxWidthProperty, value); }
    }
    #endregion
  }
}
