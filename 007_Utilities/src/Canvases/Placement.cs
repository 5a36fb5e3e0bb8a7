using System;
using System.Windows;
using System.Windows.Threading;
using Foundation.Interfaces;

namespace Utilities.Canvases
{
    /// <summary>
    /// How dropped items are laid out: keeping their places relative to each other, or side by
    /// side around the drop point.
    /// </summary>
    public enum PlacementStrategy
    {
        BasedOnValue,
        Surrounding,
    }

    public static class CanvasUtilities
    {
        /// <summary>
        /// True once the pointer has moved far enough from where it was pressed to start a drag.
        /// </summary>
        public static bool IsDragMovement(Vector move)
        {
            return Math.Abs(move.X) >= SystemParameters.MinimumHorizontalDragDistance
                || Math.Abs(move.Y) >= SystemParameters.MinimumVerticalDragDistance;
        }
    }

    public static class Placement
    {
        private const int StepMilliseconds = 10;

        /// <summary>
        /// Moves the element by the offset, gliding there over the given milliseconds.
        /// </summary>
        public static void MoveElements(IMovable element, Vector offset, int milliseconds)
        {
            Point start = element.Location;
            Point end = start + offset;
            int steps = milliseconds / StepMilliseconds;
            if (steps <= 1)
            {
                element.Location = end;
                return;
            }

            int step = 0;
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(StepMilliseconds) };
            timer.Tick += (s, e) =>
            {
                step++;
                element.Location = step >= steps ? end : start + offset * ((double)step / steps);
                if (step >= steps)
                    timer.Stop();
            };
            timer.Start();
        }
    }
}
