/*
 * Searches a WPF element tree around one element for descendants and ancestors of a given type.
 * Most instance methods pass the element given to the constructor to a static overload as the
 * starting point. FindVisualChildren and TryFindFromPoint take their starting point as an argument
 * instead. Downward searches run through FindChildren, which walks visual and logical children
 * together, depth first and lazily; the FindChild and TryFindChild forms just take its first
 * result. Upward searches follow visual parents only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Foundation.Interfaces;

namespace Foundation.Extensions
{
    public class VisualTreeUtility : IVisualTreeUtility
    {
        /// <summary>
        /// The element the instance's searches start from. It is never itself tested, because the
        /// searches look only at its children or its parents.
        /// </summary>
        private DependencyObject _caller;

        public VisualTreeUtility(DependencyObject caller)
        {
            _caller = caller;
        }

        public T FindChild<T>() where T : DependencyObject
        {
            return FindChild<T>(_caller);
        }

        /// <summary>
        /// A predicate that accepts everything makes this return the first T in depth-first order.
        /// </summary>
        private static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            return FindChild<T>(parent, child => true);
        }

        public T FindChild<T>(Func<T, bool> predicate) where T : DependencyObject
        {
            return FindChild<T>(_caller, predicate);
        }

        private static T FindChild<T>(DependencyObject parent, Func<T, bool> predicate)
            where T : DependencyObject
        {
            // First throws InvalidOperationException when nothing matches, so TryFindChild is the
            // form to use when a match may be absent.
            return FindChildren<T>(parent, predicate).First();
        }

        /// <summary>
        /// Unlike FindChildren, this walks only the visual tree and takes no predicate. A null root
        /// yields an empty sequence.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj == null)
            {
                yield break;
            }

            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);
                if (child != null && child is T)
                {
                    yield return (T)child;
                }

                // Recursing after yielding the child gives pre-order, so a matching element comes
                // before its matching descendants.
                foreach (var childOfChild in FindVisualChildren<T>(child))
                {
                    yield return childOfChild;
                }
            }
        }

        public bool TryFindChild<T>(out T foundChild) where T : DependencyObject
        {
            return TryFindChild(_caller, out foundChild);
        }

        private static bool TryFindChild<T>(DependencyObject parent, out T foundChild) where T : DependencyObject
        {
            return TryFindChild(parent, child => true, out foundChild);
        }

        public bool TryFindChild<T>(Func<T, bool> predicate, out T foundChild) where T : DependencyObject
        {
            return TryFindChild(_caller, predicate, out foundChild);
        }
        
        private static bool TryFindChild<T>(DependencyObject parent, Func<T, bool> predicate, out T foundChild) where T : DependencyObject
        {
            foundChild = null;
            var foundChildren = FindChildren<T>(parent, predicate);
            // An empty sequence leaves foundChild null and returns false. Otherwise the first
            // match in depth-first order is returned.
            if (foundChildren.Count() == 0)
            {
                return false;
            }

            foundChild = foundChildren.First();
            return true;
        }

        public IEnumerable<T> FindChildren<T>(Func<T, bool> predicate) where T : DependencyObject
        {
            return FindChildren<T>(_caller, predicate);
        }

        /// <summary>
        /// http://stackoverflow.com/questions/340102/finding-a-child-control-of-a-certain-type
        /// </summary>
        private static IEnumerable<T> FindChildren<T>(DependencyObject parent, Func<T, bool> predicate)
            where T : DependencyObject
        {
            var visuals = new List<DependencyObject>();
            // VisualTreeHelper is asked only for Visual and Visual3D parents, so any other object
            // contributes only its logical children.
            if (parent is Visual || parent is Visual3D)
            {
                var childrenCount = VisualTreeHelper.GetChildrenCount(parent);
                for (var i = 0; i < childrenCount; i++)
                {
                    visuals.Add(VisualTreeHelper.GetChild(parent, i));
                }
            }

            // OfType drops logical children that are not DependencyObjects. Children already found
            // in the visual tree are skipped, so no child is walked twice from this parent.
            var logicalChildren = LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>();
            foreach (var logicalChild in logicalChildren)
            {
                if (!visuals.Contains(logicalChild))
                {
                    visuals.Add(logicalChild);
                }
            }

            foreach (var visual in visuals)
            {
                // The predicate is only called on objects of type T. Objects of other types are
                // not yielded but are still descended into.
                if (visual is T && (visual as T) != null && predicate((visual as T)))
                {
                    yield return visual as T;
                }

                foreach (var v in FindChildren<T>(visual, predicate))
                {
                    yield return v;
                }
            }
        }

        public T TryFindParent<T>() where T : DependencyObject
        {
            return TryFindParent<T>(_caller);
        }

        public static T TryFindParent<T>(DependencyObject child) where T : DependencyObject
        {
            return TryFindParent<T>(child, predicate => true);
        }

        public T TryFindParent<T>(Func<T, bool> predicate) where T : DependencyObject
        {
            return TryFindParent<T>(_caller, predicate);
        }
        
        /// <summary>
        /// The walk begins at the start element's visual parent and returns the nearest ancestor
        /// that is a T and passes the predicate. It returns null once it passes the root.
        /// </summary>
        public static T TryFindParent<T>(DependencyObject child, Func<T, bool> predicate) where T : DependencyObject
        {
            if (child == null)
                return default(T);
            var parent = VisualTreeHelper.GetParent(child);
            if (parent == null)
                return default(T);
            var t = parent as T;
            if (t != null && predicate(t))
            {
                return t;
            }
            // An ancestor of the wrong type, or one the predicate rejects, is climbed past, so a
            // match further up can still be found.
            return TryFindParent<T>(parent, predicate);
        }

        public T TryFindFromPoint<T>(UIElement reference, Point point) where T : DependencyObject
        {
            // The point is in reference's coordinates. A hit that is not a DependencyObject is
            // treated like no hit and gives null.
            var element = reference.InputHitTest(point) as DependencyObject;
            if (element == null)
            {
                return null;
            }

            if (element is T)
            {
                return (element as T);
            }

            // Unlike TryFindParent, the hit element itself is the result when it is already a T.
            // Otherwise its nearest T ancestor is returned, with no predicate applied.
            return TryFindParent<T>(element);
        }
    }
}
