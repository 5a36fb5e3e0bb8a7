/*
 * Creates a router for each sub-item and keeps each one only through a weak reference, so the
 * menus own their routers. The Notify overloads pick the live routers whose sub-item matches and
 * raise IsEnabled on them, which makes each router run its guard again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Foundation.Interfaces;

namespace ComposableRibbon
{
    /// <summary>
    /// Makes the routers of menu sub-items and tells them when their guards may have changed:
    /// for every sub-item of an enum type, or for one sub-item.
    /// </summary>
    public class SubItemManager : IActionRouterFactory, IRibbonSubItemNotifier
    {
        private readonly List<WeakReference> _routers = new List<WeakReference>();

        public ISubItemActionRouter[] WrapSubItemsInActionRouter(object[] subItems, object viewModel, MethodInfo method)
        {
            // A null array gives null back, not an empty array.
            if (subItems == null)
                return null;

            ISubItemActionRouter[] routers = subItems.Select(item => (ISubItemActionRouter)new SubItemActionRouter(item, viewModel, method)).ToArray();

            lock (_routers)
            {
                // Dead references are pruned on every wrap, so the list does not keep growing with
                // entries for discarded menus.
                _routers.RemoveAll(reference => !reference.IsAlive);
                _routers.AddRange(routers.Select(router => new WeakReference(router)));
            }

            return routers;
        }

        public void Notify(Type enumType)
        {
            // Types are compared exactly, and routers with a null sub-item never match.
            NotifyGuards(router => router.UnwrappedObject != null && router.UnwrappedObject.GetType() == enumType);
        }

        public void Notify(object menuItem)
        {
            // Static Equals compares boxed enum values by value, and a null menuItem matches
            // routers whose sub-item is null.
            NotifyGuards(router => Equals(router.UnwrappedObject, menuItem));
        }

        private void NotifyGuards(Func<ISubItemActionRouter, bool> match)
        {
            ISubItemActionRouter[] routers;
            lock (_routers)
            {
                // The matches are copied under the lock and notified after it is released, so
                // change handlers never run while the lock is held.
                routers = _routers.Select(reference => reference.Target as ISubItemActionRouter)
                                  .Where(router => router != null && match(router))
                                  .ToArray();
            }

            foreach (ISubItemActionRouter router in routers)
                router.NotifyProperty("IsEnabled");
        }
    }
}
