/*
 * Holds an immutable pair of doubles, X and Y, set only through the constructor.
 */
namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>A move by X and Y.</summary>
    public struct Vector2D
    {
        public Vector2D(double x, double y)
            : this()
        {
            X = x;
            Y = y;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
    }
}
