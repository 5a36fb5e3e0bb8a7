/*
 * SortableListView is a ListView that sorts its rows when a column header is clicked and shows
 * which column is sorted. One handler, registered when the control initializes, catches header
 * clicks. It picks a direction from the last header and direction it remembers, then re-sorts the
 * default collection view of ItemsSource on the column's SortPropertyName. It also swaps the
 * header templates so that only the sorted column shows the ascending or descending template.
 */
namespace PMComponents
{
  using System.ComponentModel;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;
  using System.Windows.Data;

  public class SortableListView : ListView
  {
    // initial Dependency properties
    #region DependencyProperties
    public static readonly DependencyProperty HeaderSortedAscendingTemplateProperty =
        DependencyProperty.Register(
        "HeaderSortedAscendingTemplate",
        typeof(DataTemplate),
        typeof(SortableListView));

    public static readonly DependencyProperty HeaderSortedDescendingTemplateProperty =
        DependencyProperty.Register(
        "HeaderSortedDescendingTemplate",
        typeof(DataTemplate),
        typeof(SortableListView));
    #endregion

    #region Properties
    public DataTemplate HeaderSortedAscendingTemplate
    {
      get { return (DataTemplate)GetValue(HeaderSortedAscendingTemplateProperty); }
      set { SetValue(HeaderSortedAscendingTemplateProperty, value); }
    }

    public DataTemplate HeaderSortedDescendingTemplate
    {
      get { return (DataTemplate)GetValue(HeaderSortedDescendingTemplateProperty); }
      set { SetValue(HeaderSortedDescendingTemplateProperty, value); }
    }
    #endregion

    /// <summary>
    /// Header and direction of the last sort on a SortableGridViewColumn, kept between clicks to
    /// decide whether the next click flips the order.
    /// </summary>
    private GridViewColumnHeader _lastHeaderClicked;
    private ListSortDirection _lastDirection = ListSortDirection.Ascending;
    protected override void OnInitialized(System.EventArgs e)
    {
      // GridViewColumnHeader derives from ButtonBase, so a header click bubbles up to the list as
      // a ButtonBase click and arrives here.
      AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(GridViewColumnHeaderClickedHandler));
      base.OnInitialized(e);
    }

    private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
    {
      GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;

      // The padding header fills the space to the right of the last column and has no column to
      // sort, so its clicks are ignored.
      if (headerClicked != null && headerClicked.Role != GridViewColumnHeaderRole.Padding)
      {
        ListSortDirection direction;

        //If we clicked a new header, always sort ascending
        if (headerClicked != _lastHeaderClicked)
        {
          direction = ListSortDirection.Ascending;
        }
        else //If we clicked the same header twice then flip the sort order
        {
          // Example: clicking column A gives Ascending, clicking A again gives Descending, and
          // then clicking B starts again at Ascending.
          direction = (_lastDirection == ListSortDirection.Ascending) ?
            ListSortDirection.Descending : ListSortDirection.Ascending;
        }

        //We need to check we actually had a sortable column 
        var sortableColumn = headerClicked.Column as SortableGridViewColumn;
        // Clicks on plain GridViewColumn headers change nothing, including the remembered header
        // and direction.
        if (sortableColumn != null)
        {
          // get the SortText Property of the header clicked 
          string sortBy = sortableColumn.SortPropertyName;

          // invoke sortmethod 
          Sort(sortBy, direction);

          // apply the current header sort template for visual indication 
          headerClicked.Column.HeaderTemplate =
            (direction == ListSortDirection.Ascending) ? HeaderSortedAscendingTemplate : HeaderSortedDescendingTemplate;

          //Remove arrow from previously sorted header
          if (_lastHeaderClicked != null && _lastHeaderClicked != headerClicked)
          {
            // Clearing the template removes the sorted indicator from the column that was sorted
            // before.
            _lastHeaderClicked.Column.HeaderTemplate = null;
          }

          _lastHeaderClicked = headerClicked;
          _lastDirection = direction;
        }
      }
    }

    private void Sort(string sortBy, ListSortDirection direction)
    {
      ICollectionView collectionView = CollectionViewSource.GetDefaultView(ItemsSource);

      if (collectionView != null && !string.IsNullOrEmpty(sortBy))
      {
        // Clearing first keeps a single sort key, so the new column replaces the earlier one
        // instead of becoming a secondary sort.
        collectionView.SortDescriptions.Clear();
        SortDescription sortDescription = new SortDescription(sortBy, direction);
        collectionView.SortDescriptions.Add(sortDescription);
        collectionView.Refresh();
      }
    }
  }
}
