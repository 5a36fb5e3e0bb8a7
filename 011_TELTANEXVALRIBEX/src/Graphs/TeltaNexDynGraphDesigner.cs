namespace TELTANEX.VALRIBEX.Graphs
{
    using System.Drawing;
    using TELTANEX.VALRIBEX.Controls;

    /// <summary>
    /// Designer of the dynamics graph: a click on a channel's control point goes to the graph
    /// itself, so the point can be picked in the panel designer.
    /// </summary>
    public class TeltaNexDynGraphDesigner : TeltaNexBaseDesigner
    {
        protected override bool GetHitTest(Point point)
        {
            var graph = Control as TeltaNexDynProcessorGraph;
            if (graph == null)
                return false;
            Point p = graph.PointToClient(point);
            foreach (TeltaNexDynChannel channel in graph.Channels)
                if (channel.Curves.Count > 0 && channel.Curves[0].PointOnNubs(p.X - graph.MarginWidthOffset, p.Y - graph.MarginHeightOffset, false))
                    return true;
            return false;
        }
    }

    /// <summary>Shows a dynamics graph's parameter assignments in the property grid by their count.</summary>
    public class DynProcessorGraphConverter : ThisEQGraphConverter
    {
    }
}
