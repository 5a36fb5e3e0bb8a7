namespace TELTANEX.VALRIBEX.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Works out how far each selected element moves for the designer's align and spacing
    /// commands. The elements are taken in their own order along the axis (Compare with anchor
    /// points, so a designer's primary selection may lead); the caller reads positions through
    /// the functions it passes, which keeps this independent of the point type T.
    /// </summary>
    public static class LayoutHelper<T>
    {
        /// <summary>
        /// Moves every element so that its key (left edge, centre, far edge…) equals the key of
        /// the first element in the given order.
        /// </summary>
        public static Dictionary<IAlignable<T>, Vector2D> MakeAlignmentVectors(List<IAlignable<T>> elements, LayoutAxis axis, LayoutOrder order, Func<IAlignable<T>, double> key)
        {
            var sorted = Sort(elements, axis, order);
            var deltas = new Dictionary<IAlignable<T>, Vector2D>();
            if (sorted.Count == 0)
            {
                return deltas;
            }
            double target = key(sorted[0]);
            foreach (var element in sorted)
            {
                deltas[element] = Along(axis, target - key(element));
            }
            return deltas;
        }

        /// <summary>
        /// Keeps the first and last elements in place and moves those between so that every gap
        /// (as the gap function measures it between neighbours) becomes the mean gap.
        /// </summary>
        public static Dictionary<IAlignable<T>, Vector2D> MakeEqualSpaceVectors(List<IAlignable<T>> elements, LayoutAxis axis, LayoutOrder order, Func<IAlignable<T>, IAlignable<T>, double> gap)
        {
            var sorted = Sort(elements, axis, order);
            var deltas = new Dictionary<IAlignable<T>, Vector2D>();
            if (sorted.Count == 0)
            {
                return deltas;
            }
            var gaps = new List<double>();
            for (int i = 0; i < sorted.Count - 1; i++)
            {
                gaps.Add(gap(sorted[i], sorted[i + 1]));
            }
            double mean = gaps.Count > 0 ? gaps.Average() : 0;
            double sign = order == LayoutOrder.BeginToEnd ? 1 : -1;
            double shift = 0;
            deltas[sorted[0]] = Along(axis, 0);
            for (int i = 1; i < sorted.Count; i++)
            {
                shift += mean - gaps[i - 1];
                deltas[sorted[i]] = Along(axis, sign * shift);
            }
            return deltas;
        }

        /// <summary>
        /// Widens (space &gt; 0) or narrows (space &lt; 0) every gap by space: the first element
        /// from the start stays, each later one moves by space times its place.
        /// </summary>
        public static Dictionary<IAlignable<T>, Vector2D> MakeSpacingVectors(List<IAlignable<T>> elements, LayoutAxis axis, int space)
        {
            var sorted = Sort(elements, axis, LayoutOrder.BeginToEnd);
            var deltas = new Dictionary<IAlignable<T>, Vector2D>();
            for (int i = 0; i < sorted.Count; i++)
            {
                deltas[sorted[i]] = Along(axis, i * space);
            }
            return deltas;
        }

        /// <summary>
        /// Closes the gaps: taken by position from the start, each element is placed right after
        /// the one before it; the first stays.
        /// </summary>
        public static Dictionary<IAlignable<T>, Vector2D> MakeFitSpacingVectors(List<IAlignable<T>> elements, LayoutAxis axis, Func<IAlignable<T>, double> position)
        {
            var sorted = elements.OrderBy(position).ToList();
            var deltas = new Dictionary<IAlignable<T>, Vector2D>();
            if (sorted.Count == 0)
            {
                return deltas;
            }
            double next = position(sorted[0]);
            foreach (var element in sorted)
            {
                deltas[element] = Along(axis, next - position(element));
                next += axis == LayoutAxis.Horizontal ? element.Width : element.Height;
            }
            return deltas;
        }

        private static List<IAlignable<T>> Sort(List<IAlignable<T>> elements, LayoutAxis axis, LayoutOrder order)
        {
            var sorted = new List<IAlignable<T>>(elements);
            sorted.Sort((a, b) => a.Compare(b, axis, order, true));
            return sorted;
        }

        private static Vector2D Along(LayoutAxis axis, double distance)
        {
            return axis == LayoutAxis.Horizontal ? new Vector2D(distance, 0) : new Vector2D(0, distance);
        }
    }
}
