/*
 * ForEach runs the action on each item in order; a null action throws only once an item exists.
 */
using System;
using System.Collections.Generic;

namespace Foundation.Extensions
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
                action(item);
        }
    }
}
