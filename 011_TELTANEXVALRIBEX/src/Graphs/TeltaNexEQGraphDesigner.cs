namespace TELTANEX.VALRIBEX.Graphs
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using TELTANEX.VALRIBEX.Controls;

    /// <summary>
    /// Designer of the EQ graph: a click on a curve, nub or block goes to the graph itself, so
    /// its curves can be picked in the panel designer.
    /// </summary>
    public class TeltaNexEQGraphDesigner : TeltaNexBaseDesigner
    {
        protected override bool GetHitTest(Point point)
        {
            var graph = Control as TeltaNexEQGraph;
            return graph != null && graph.CanIHitAChildControl(graph.PointToClient(point));
        }
    }

    /// <summary>Shows a graph's (or any parameter control's) assignments in the property grid by their count.</summary>
    public class ThisEQGraphConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var graph = value as TeltaNexSVControl;
            if (destinationType == typeof(string) && graph != null)
                return graph.GetSVIList().Count + " Addresses";
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
