/*
 * Hands out an IVisualTreeUtility for any DependencyObject through a swappable static factory:
 * normally a new VisualTreeUtility around the caller, but while a ReplacementDuringUnitTests
 * instance is alive every caller gets the one utility it was given.
 */
using System;
using System.Windows;
using Foundation.Interfaces;

namespace Foundation.Extensions
{
    public static class VisualTreeExtensions
    {
        public static IVisualTreeUtility VisualTree(this DependencyObject caller)
        {
            return _utilityFactory.Invoke(caller);
        }

        #region For testing support

        private static Func<DependencyObject, IVisualTreeUtility> _utilityFactory =
        (caller) => new VisualTreeUtility(caller);

        public class ReplacementDuringUnitTests : IDisposable
        {
            private Func<DependencyObject, IVisualTreeUtility> _previousFactory;
            public ReplacementDuringUnitTests(IVisualTreeUtility newUtility)
            {
                // Keeps the prior factory so Dispose can put it back; nested replacements unwind
                // correctly only when disposed in reverse order.
                this._previousFactory = _utilityFactory;
                _utilityFactory = (caller) => newUtility;
            }

            public void Dispose()
            {
                _utilityFactory = this._previousFactory;
            }
        }

        #endregion
    }
}
