/*
 * Holds a category row header's fixed name and a row index that raises a property-change
 * notification when it changes.
 */
using System.Linq.Expressions;
using Caliburn.Micro;

namespace AccessControl
{
  public class AcCategoryGridRowHeader : PropertyChangedBase, IAcGridRowHeader
  {
    private int _rowIndex;

    public string Name { get; private set; }

    public AcCategoryGridRowHeader(string name, int rowIndex)
    {
      Name = name;
      RowIndex = rowIndex;
    }

    public int RowIndex
    {
      get
      {
        return _rowIndex;
      }
      set
      {
        // Equal values are ignored, so setting the same index raises no notification.
        if (_rowIndex != value)
        {
          _rowIndex = value;
          NotifyOfPropertyChange(() => RowIndex);
        }
      }
    }
  }
}
