/*
 * Exercises LayoutHelper's offset builders and TeltaNexControl ordering on controls made by At,
 * which default to 20×10. Each builder returns an offset per control, and Apply adds those offsets
 * to the locations before the asserts.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using NUnit.Framework;
using TELTANEX.VALRIBEX.Controls;

namespace PMShell.Tests
{
    [TestFixture]
    public class ControlsLayoutTests
    {
        private static TeltaNexControl At(int x, int y, int w = 20, int h = 10)
        {
            return new TeltaNexControl { Location = new Point(x, y), Size = new Size(w, h) };
        }

        /// <summary>
        /// Offsets are cast to int, so any fractional part is truncated toward zero.
        /// </summary>
        private static void Apply(Dictionary<IAlignable<Point>, Vector2D> deltas)
        {
            foreach (var d in deltas)
            {
                d.Key.Location = new Point(d.Key.Location.X + (int)d.Value.X, d.Key.Location.Y + (int)d.Value.Y);
            }
        }

        [Test]
        public void AligningRightEdgesLinesEveryControlUpWithTheOnePlacedFurthestRight()
        {
            var a = At(10, 0, 30);
            var b = At(70, 20, 10);
            var c = At(40, 40, 50);
            var all = new List<IAlignable<Point>> { a, b, c };

            // Right edges are 40, 80 and 90; b has the largest X, so its edge 80 is the target,
            // moving a by +40 and c by −10, and Y is left alone.
            Apply(LayoutHelper<Point>.MakeAlignmentVectors(all, LayoutAxis.Horizontal, LayoutOrder.EndToBegin,
                                                           e => e.Location.X + e.Width));

            Assert.AreEqual(new[] { 80, 80, 80 }, all.Select(e => e.Location.X + e.Width).ToArray());
            Assert.AreEqual(new[] { 0, 20, 40 }, all.Select(e => e.Location.Y).ToArray());
        }

        [Test]
        public void EqualSpacingKeepsTheOuterControlsAndEvensTheGaps()
        {
            var a = At(0, 0);
            var b = At(25, 0);
            var c = At(100, 0);
            // The list is given out of order to show the builder sorts by position itself.
            var all = new List<IAlignable<Point>> { c, a, b };

            // Gap is next's left edge minus e's right edge. With a at 0 and c at 100 fixed, the
            // free 60 px splits into 30 and 30, putting b at 50.
            Apply(LayoutHelper<Point>.MakeEqualSpaceVectors(all, LayoutAxis.Horizontal, LayoutOrder.BeginToEnd,
                                                            (e, next) => next.Location.X - (e.Location.X + e.Width)));

            Assert.AreEqual(0, a.Location.X);
            Assert.AreEqual(100, c.Location.X);
            Assert.AreEqual(b.Location.X - 20, c.Location.X - (b.Location.X + 20));
        }

        [Test]
        public void FittingStacksTheControlsWithoutGapsFromTheTopmost()
        {
            var a = At(0, 50, h: 15);
            var b = At(0, 5, h: 10);
            var c = At(0, 200, h: 30);

            // Sorted by Y the order is b (5, h 10), a (50, h 15), c (200, h 30). b stays at 5, a
            // moves to 15 and c to 30.
            Apply(LayoutHelper<Point>.MakeFitSpacingVectors(new List<IAlignable<Point>> { a, b, c }, LayoutAxis.Vertical,
                                                            e => e.Location.Y));

            Assert.AreEqual(new[] { 5, 15, 30 }, new[] { b.Location.Y, a.Location.Y, c.Location.Y });
        }

        [Test]
        public void WideningSpacingMovesEachControlByItsPlaceFromTheStart()
        {
            var a = At(60, 0);
            var b = At(0, 0);
            var c = At(30, 0);

            // Sorted by X the order is b, c, a. Each is shifted by −4 times its index, so c moves
            // 30→26 and a moves 60→52.
            Apply(LayoutHelper<Point>.MakeSpacingVectors(new List<IAlignable<Point>> { a, b, c }, LayoutAxis.Horizontal, -4));

            Assert.AreEqual(new[] { 0, 26, 52 }, new[] { b.Location.X, c.Location.X, a.Location.X });
        }

        [Test]
        public void ControlsOrderByColumnThenRowAndReverseFromTheEnd()
        {
            var upper = At(10, 0);
            var lower = At(10, 30);
            var right = At(40, 0);

            // Horizontal order compares X first and breaks ties with Y. EndToBegin reverses the
            // result, while Vertical compares Y first, so lower (y 30) follows right (y 0).
            Assert.Less(upper.Compare(lower, LayoutAxis.Horizontal, LayoutOrder.BeginToEnd, false), 0);
            Assert.Less(lower.Compare(right, LayoutAxis.Horizontal, LayoutOrder.BeginToEnd, false), 0);
            Assert.Greater(lower.Compare(right, LayoutAxis.Horizontal, LayoutOrder.EndToBegin, false), 0);
            Assert.Greater(lower.Compare(right, LayoutAxis.Vertical, LayoutOrder.BeginToEnd, false), 0);
        }

        [Test]
        public void ThePrimarySelectionLeadsWhateverItsPlace()
        {
            var primary = At(80, 80);
            var other = At(0, 0);

            // Whichever control is passed as primary sorts first despite its position. With no
            // primary, the order falls back to position, so (0,0) precedes (80,80).
            Assert.Less(TeltaNexControl.SelectionCompare(primary, primary, other, LayoutAxis.Horizontal, LayoutOrder.BeginToEnd), 0);
            Assert.Greater(TeltaNexControl.SelectionCompare(primary, other, primary, LayoutAxis.Horizontal, LayoutOrder.BeginToEnd), 0);
            Assert.Less(TeltaNexControl.SelectionCompare(null, other, primary, LayoutAxis.Horizontal, LayoutOrder.BeginToEnd), 0);
        }
    }
}
