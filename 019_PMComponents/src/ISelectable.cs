/*
 * Two selection contracts: ISimpleSelectable only selects and unselects, while ISelectable adds a
 * settable flag and point-based hit tests.
 */
using System.Windows;

namespace PMComponents
{
    public interface ISimpleSelectable
    {
        void Select();
        void Unselect();
    }

    public interface ISelectable : ISimpleSelectable
    {
        bool IsSelected { get; set; }
        bool IsElementAtOffsetSelected(Point pointOffset);
        UIElement GetDesiredSelection(Point point);
    }
}
