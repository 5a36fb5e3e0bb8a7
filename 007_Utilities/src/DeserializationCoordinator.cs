using System;
using System.Collections.Generic;
using Foundation.Interfaces;

namespace Utilities
{
    /// <summary>
    /// Tracks the identities that change while one file, clipboard or undo state is read. When the
    /// data is read as a copy, AutoAssignIdentity hands out new identities and records each change,
    /// so references read later can be mapped to the new ones. Completion callbacks run once, when
    /// DeserializationComplete is called.
    /// </summary>
    public class DeserializationCoordinator : IDeserializationCoordinator
    {
        private readonly Dictionary<Tuple<Type, Type, string, object>, object> _changedFrom = new Dictionary<Tuple<Type, Type, string, object>, object>();
        private readonly HashSet<Tuple<Type, Type, string, object>> _changedTo = new HashSet<Tuple<Type, Type, string, object>>();
        private readonly Dictionary<Tuple<Type, Type, string, object>, List<DeserializationBreadcrumbCallback>> _breadcrumbs = new Dictionary<Tuple<Type, Type, string, object>, List<DeserializationBreadcrumbCallback>>();
        private readonly List<DeserializationCompletionCallback> _completionCallbacks = new List<DeserializationCompletionCallback>();

        public DeserializationCoordinator(bool creatingCopy)
        {
            CreatingCopy = creatingCopy;
        }

        public bool CreatingCopy { get; private set; }

        public event AllCallbacksFinished AllCallbacksFinished;

        private static Tuple<Type, Type, string, object> MakeKey<HostType, IdentityType>(IdentityType identity, string fieldName)
        {
            return Tuple.Create(typeof(HostType), typeof(IdentityType), fieldName ?? string.Empty, (object)identity);
        }

        public IdentityType AutoAssignIdentity<HostType, IdentityType>(IdentityType serializedIdentity, Func<IdentityType> keyFactory, string fieldName = null)
        {
            if (!CreatingCopy)
            {
                return serializedIdentity;
            }
            IdentityType newIdentity = keyFactory();
            RecordIdentityChange<HostType, IdentityType>(serializedIdentity, newIdentity, fieldName);
            return newIdentity;
        }

        public void RecordIdentityChange<HostType, IdentityType>(IdentityType oldIdentity, IdentityType newIdentity, string fieldName = null)
        {
            var key = MakeKey<HostType, IdentityType>(oldIdentity, fieldName);
            _changedFrom[key] = newIdentity;
            _changedTo.Add(MakeKey<HostType, IdentityType>(newIdentity, fieldName));

            // Breadcrumbs are left without a field name, so any field's change of the identity
            // answers them.
            var breadcrumbKey = MakeKey<HostType, IdentityType>(oldIdentity, null);
            List<DeserializationBreadcrumbCallback> callbacks;
            if (_breadcrumbs.TryGetValue(breadcrumbKey, out callbacks))
            {
                _breadcrumbs.Remove(breadcrumbKey);
                callbacks.ForEach(callback => callback(newIdentity));
            }
        }

        public bool HasSomeoneChangedFrom<HostType, IdentityType>(IdentityType oldIdentity, string fieldName = null)
        {
            return _changedFrom.ContainsKey(MakeKey<HostType, IdentityType>(oldIdentity, fieldName));
        }

        public bool HasSomeoneChangedTo<HostType, IdentityType>(IdentityType newIdentity, string fieldName = null)
        {
            return _changedTo.Contains(MakeKey<HostType, IdentityType>(newIdentity, fieldName));
        }

        /// <summary>
        /// Gives the identity oldIdentity was changed to, or oldIdentity itself when it did not
        /// change.
        /// </summary>
        public IdentityType FindChangedIdentity<HostType, IdentityType>(IdentityType oldIdentity, string fieldName = null)
        {
            object newIdentity;
            return _changedFrom.TryGetValue(MakeKey<HostType, IdentityType>(oldIdentity, fieldName), out newIdentity)
                ? (IdentityType)newIdentity
                : oldIdentity;
        }

        public void SubscribeForDeserializationCompletion(DeserializationCompletionCallback callback)
        {
            _completionCallbacks.Add(callback);
        }

        /// <summary>
        /// Runs the completion callbacks in the order they came, including those subscribed while
        /// they run, then raises AllCallbacksFinished.
        /// </summary>
        public void DeserializationComplete()
        {
            while (_completionCallbacks.Count > 0)
            {
                DeserializationCompletionCallback callback = _completionCallbacks[0];
                _completionCallbacks.RemoveAt(0);
                callback();
            }
            AllCallbacksFinished handler = AllCallbacksFinished;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// The callback gets the new identity as soon as oldIdentity's change is recorded, at once
        /// if it already is.
        /// </summary>
        public void LeaveBreadcrumbForIdentityChange<HostType, IdentityType>(IdentityType oldIdentity, DeserializationBreadcrumbCallback deserializationBreadcrumbCallback)
        {
            var key = MakeKey<HostType, IdentityType>(oldIdentity, null);
            object newIdentity;
            if (_changedFrom.TryGetValue(key, out newIdentity))
            {
                deserializationBreadcrumbCallback(newIdentity);
                return;
            }
            List<DeserializationBreadcrumbCallback> callbacks;
            if (!_breadcrumbs.TryGetValue(key, out callbacks))
            {
                callbacks = new List<DeserializationBreadcrumbCallback>();
                _breadcrumbs.Add(key, callbacks);
            }
            callbacks.Add(deserializationBreadcrumbCallback);
        }
    }

    /// <summary>
    /// The coordinator of the read in progress. SetCoordinator makes one current until the returned
    /// object is disposed, which completes that coordinator's read and brings the previous one back.
    /// Outside any read, Coordinator is a plain one that reads no copy.
    /// </summary>
    public static class DeserializationGlobalService
    {
        private static readonly object Sync = new object();
        private static readonly Stack<IDeserializationCoordinator> Coordinators = new Stack<IDeserializationCoordinator>();
        private static readonly IDeserializationCoordinator NoDeserialization = new DeserializationCoordinator(false);

        public static IDeserializationCoordinator Coordinator
        {
            get
            {
                lock (Sync)
                {
                    return Coordinators.Count > 0 ? Coordinators.Peek() : NoDeserialization;
                }
            }
        }

        public static bool IsDeserializationInProgress()
        {
            lock (Sync)
            {
                return Coordinators.Count > 0;
            }
        }

        public static IDisposable SetCoordinator(IDeserializationCoordinator coordinator)
        {
            lock (Sync)
            {
                Coordinators.Push(coordinator ?? NoDeserialization);
            }
            return new CoordinatorSetter(coordinator ?? NoDeserialization);
        }

        private class CoordinatorSetter : IDisposable
        {
            private IDeserializationCoordinator _coordinator;

            public CoordinatorSetter(IDeserializationCoordinator coordinator)
            {
                _coordinator = coordinator;
            }

            public void Dispose()
            {
                if (_coordinator == null)
                {
                    return;
                }
                IDeserializationCoordinator coordinator = _coordinator;
                _coordinator = null;
                bool stillSet;
                lock (Sync)
                {
                    Coordinators.Pop();
                    stillSet = Coordinators.Contains(coordinator);
                }
                // A coordinator set again inside its own read completes when the outer one ends.
                if (!stillSet)
                {
                    coordinator.DeserializationComplete();
                }
            }
        }
    }
}
