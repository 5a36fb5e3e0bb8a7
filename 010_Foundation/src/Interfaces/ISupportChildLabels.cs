/*
 * Gives the position of a child's label on a surface, plus the label width, region width and
 * region margin.
 */
using System.Windows;
using System.Windows.Controls;

namespace Foundation.Interfaces
{
    public interface ISupportChildLabels
    {
        System.Windows.Point GetLabelPositions(ISurfaceObject child);
        double LabelWidth { get; }
        double RegionWidth { get; }
        Thickness RegionMargin { get; }
    }

}
