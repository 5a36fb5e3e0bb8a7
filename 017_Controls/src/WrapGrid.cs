using System.Windows;
using System.Windows.Controls;

namespace Controls
{
    /// <summary>
    /// A WrapPanel which has a MaximumColumns property to limit the number of columns.
    /// </summary>
    public class WrapGrid : WrapPanel
    {
        public static readonly DependencyProperty MaximumColumnsProperty =
            DependencyProperty.Register("MaximumColumns", typeof(int), typeof(WrapGrid));

        public int MaximumColumns
        {
            get { return (int)GetValue(MaximumColumnsProperty); }
            set { SetValue(MaximumColumnsProperty, value); }
        }

        private double _defaultWidth;
        private int _loadCount;

        /// <summary>
        /// On the first measure, ItemWidth is set to the widest child, and later measures reuse
        /// that width. After that, a positive MaximumColumns splits the available width evenly. If
        /// a column would be narrower than the widest child, each item takes the full width, giving
        /// one item per row.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (Children.Count > 0 && Orientation == Orientation.Horizontal)
            {
                var availableWidth = availableSize.Width;
                if (_loadCount == 0)
                {
                    ItemWidth = 0;
                    foreach (UIElement child in Children)
                    {
                        child.Measure(availableSize);
                        var size = child.DesiredSize;

                        if (!double.IsInfinity(size.Width) && !double.IsNaN(size.Width))
                        {
                            ItemWidth = System.Math.Max(size.Width, ItemWidth);
                        }
                    }
                    _defaultWidth = ItemWidth;
                }
                if (!double.IsNaN(ItemWidth) && !double.IsInfinity(ItemWidth) && ItemWidth > 0 &&
                    MaximumColumns > 0)
                {
                    // For example, 900 wide with 3 columns gives 300 per item. If the widest child
                    // is 320, ItemWidth becomes 900 instead.
                    ItemWidth = availableWidth / MaximumColumns;
                    if (ItemWidth < _defaultWidth)
                    {
                        ItemWidth = availableWidth;
                    }
                }
                // Counts only the measures that lay children out in rows, so the widest-child scan
                // runs on the first of them, even when the children are added after the first pass.
                _loadCount++;
            }
            return base.MeasureOverride(availableSize);
        }
    }
}
