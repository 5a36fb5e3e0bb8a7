// Stand-in for Caliburn.Micro (outside library that no package registry serves), written from this program's calls:
// publish/subscribe of messages. A message goes to every live subscriber with an IHandle<T> whose T accepts the
// message's type; subscribers are held weakly, so one that is no longer used elsewhere drops out.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace Caliburn.Micro
{
    /// <summary>Marker for message handlers.</summary>
    public interface IHandle
    {
    }

    public interface IHandle<TMessage> : IHandle
    {
        void Handle(TMessage message);
    }

    public interface IEventAggregator
    {
        void Subscribe(object subscriber);
        void Unsubscribe(object subscriber);
        /// <summary>Publishes on the UI thread.</summary>
        void Publish(object message);
        void Publish(object message, Action<System.Action> marshal);
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly List<Handler> _handlers = new List<Handler>();

        public virtual void Subscribe(object subscriber)
        {
            if (subscriber == null)
                throw new ArgumentNullException("subscriber");
            lock (_handlers)
            {
                if (_handlers.Any(h => h.Matches(subscriber)))
                    return;
                _handlers.Add(new Handler(subscriber));
            }
        }

        public virtual void Unsubscribe(object subscriber)
        {
            if (subscriber == null)
                throw new ArgumentNullException("subscriber");
            lock (_handlers)
                _handlers.RemoveAll(h => h.Matches(subscriber));
        }

        public void Publish(object message)
        {
            Publish(message, Execute.OnUIThread);
        }

        /// <summary>A null marshal publishes on the calling thread.</summary>
        public virtual void Publish(object message, Action<System.Action> marshal)
        {
            if (message == null)
                throw new ArgumentNullException("message");
            // A null marshal runs the handlers on the calling thread in this stub, unlike
            // Caliburn.Micro, which throws ArgumentNullException for it.
            Handler[] toNotify;
            lock (_handlers)
                toNotify = _handlers.ToArray();

            (marshal ?? (action => action()))(() =>
            {
                var messageType = message.GetType();
                var dead = toNotify.Where(h => !h.Handle(messageType, message)).ToList();
                if (dead.Count > 0)
                    lock (_handlers)
                        dead.ForEach(h => _handlers.Remove(h));
            });
        }

        private class Handler
        {
            private readonly WeakReference _reference;
            private readonly Dictionary<Type, MethodInfo> _handleMethods = new Dictionary<Type, MethodInfo>();

            public Handler(object subscriber)
            {
                _reference = new WeakReference(subscriber);
                foreach (var handlerInterface in subscriber.GetType().GetInterfaces()
                    .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IHandle<>)))
                    _handleMethods[handlerInterface.GetGenericArguments()[0]] = handlerInterface.GetMethod("Handle");
            }

            public bool Matches(object subscriber)
            {
                return ReferenceEquals(_reference.Target, subscriber);
            }

            /// <summary>Delivers the message to each matching Handle; false when the subscriber is gone.</summary>
            public bool Handle(Type messageType, object message)
            {
                var target = _reference.Target;
                if (target == null)
                    return false;
                foreach (var pair in _handleMethods)
                {
                    if (pair.Key.IsAssignableFrom(messageType))
                    {
                        try
                        {
                            pair.Value.Invoke(target, new[] { message });
                        }
                        catch (TargetInvocationException e)
                        {
                            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                        }
                    }
                }
                return true;
            }
        }
    }
}
