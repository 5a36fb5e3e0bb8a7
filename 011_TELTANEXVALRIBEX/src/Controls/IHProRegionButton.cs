namespace TELTANEX.VALRIBEX.Controls
{
    using System.Drawing;

    /// <summary>
    /// A region button: a polygon of vertices over the panel that the designer edits and that the
    /// panel routes mouse events through.
    /// </summary>
    public interface IHProRegionButton
    {
        TeltaNexControl DesignerControl { get; }
        Point[] Vertices { get; set; }
        bool HitTest(int xx, int yy);
        VertexOperation GetVertexOperation(Point pnt);
        void DoVertexOperation();
        void MakeVertexChangeUndo(Point[] origVerts, Point[] newVerts);
    }
}
