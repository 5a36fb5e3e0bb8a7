/*
 * Keeps declared contexts in per-type lists used as stacks. DeclareContext appends a context and
 * calls the started callbacks for that type. Disposing the returned handle goes through End, which
 * removes and disposes the context, then calls the ended callbacks. GetCurrentContextOfType and
 * IsContextActive read the last entry of the type's list. Contexts and subscribers are keyed by
 * the generic type argument as written, so a context declared under one type is not found when
 * asked for under another.
 */
namespace PMShell
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Foundation.Interfaces;

    /// <summary>
    /// Keeps the contexts declared for a stretch of code, one stack per context type, so the
    /// innermost declaration is the current one; subscribers hear when a context of their type
    /// starts and ends.
    /// </summary>
    public class GlobalContextTracker : IGlobalContextTracker
    {
        /// <summary>
        /// The last entry is the innermost declaration. Declarations disposed out of order are
        /// removed from the middle, and the stack order of the rest is kept.
        /// </summary>
        private readonly Dictionary<Type, List<IGlobalContext>> _contexts = new Dictionary<Type, List<IGlobalContext>>();
        /// <summary>
        /// Each tuple pairs a started and an ended callback. They are stored as Delegate and cast
        /// back to Action&lt;ContextType&gt; when invoked.
        /// </summary>
        private readonly Dictionary<Type, List<Tuple<Delegate, Delegate>>> _subscribers = new Dictionary<Type, List<Tuple<Delegate, Delegate>>>();

        public IDisposable DeclareContext<ContextType>(ContextType context) where ContextType : class, IGlobalContext
        {
            ListOf(_contexts, typeof(ContextType)).Add(context);
            // ToList snapshots the subscribers, so a callback that subscribes or unsubscribes does
            // not alter the list being iterated.
            foreach(var subscriber in ListOf(_subscribers, typeof(ContextType)).ToList())
                ((Action<ContextType>)subscriber.Item1)(context);

            return new Declaration<ContextType>(this, context);
        }

        private void End<ContextType>(ContextType context) where ContextType : class, IGlobalContext
        {
            // A declaration disposed twice ends its context once.
            if(!_contexts[typeof(ContextType)].Remove(context)) return;
            context.Dispose();
            foreach(var subscriber in ListOf(_subscribers, typeof(ContextType)).ToList())
                ((Action<ContextType>)subscriber.Item2)(context);
        }

        public ContextType GetCurrentContextOfType<ContextType>()
        {
            var current = ListOf(_contexts, typeof(ContextType)).LastOrDefault();
            // A last entry that reports itself disposed counts as no context; the lookup does not
            // fall back to an earlier entry.
            return current == null || current.IsDisposed ? default(ContextType) : (ContextType)current;
        }

        public void SubscribeForContextNotification<ContextType>(Action<ContextType> contextStarted, Action<ContextType> contextEnded) where ContextType : class, IGlobalContext
        {
            ListOf(_subscribers, typeof(ContextType)).Add(Tuple.Create((Delegate)contextStarted, (Delegate)contextEnded));
        }

        public void UnSubscribeForContextNotification<ContextType>(Action<ContextType> contextStarted, Action<ContextType> contextEnded) where ContextType : class, IGlobalContext
        {
            // Removes every registration whose started and ended delegates both equal the given
            // pair, duplicates included.
            ListOf(_subscribers, typeof(ContextType)).RemoveAll(s => Equals(s.Item1, contextStarted) && Equals(s.Item2, contextEnded));
        }

        public bool IsContextActive<ContextType>()
        {
            return GetCurrentContextOfType<ContextType>() != null;
        }

        private static List<T> ListOf<T>(Dictionary<Type, List<T>> lists, Type type)
        {
            List<T> list;
            if(!lists.TryGetValue(type, out list))
                lists[type] = list = new List<T>();
            return list;
        }

        private class Declaration<ContextType> : IDisposable where ContextType : class, IGlobalContext
        {
            private readonly GlobalContextTracker _tracker;
            private readonly ContextType _context;

            public Declaration(GlobalContextTracker tracker, ContextType context)
            {
                _tracker = tracker;
                _context = context;
            }

            public void Dispose()
            {
                _tracker.End(_context);
            }
        }
    }
}
