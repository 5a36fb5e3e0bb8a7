using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Foundation;
using Foundation.Interfaces;

namespace Utilities
{
    /// <summary>
    /// A clean-up an object does on itself, such as its Dispose.
    /// </summary>
    public delegate void CleanupMethod();

    /// <summary>
    /// The program's disposal service. Reap tells every subscriber that the object goes, then
    /// disposes it; objects handed to EnsureEventualDoom are reaped when the program shuts down
    /// (BeginApocalypse).
    /// </summary>
    public class GrimReaper : IGrimReaper
    {
        private static readonly GrimReaper _instance = new GrimReaper();

        private readonly Dictionary<object, List<FinalFarewell>> _farewells = new Dictionary<object, List<FinalFarewell>>(ReferenceComparer.Default);
        private readonly HashSet<object> _alreadyCleaned = new HashSet<object>(ReferenceComparer.Default);
        private readonly HashSet<object> _beingReaped = new HashSet<object>(ReferenceComparer.Default);
        private readonly List<object> _eventuallyDoomed = new List<object>();

        public static GrimReaper Instance
        {
            get { return _instance; }
        }

        public bool IsApocalypse { get; private set; }

        public bool ApocalypseRequested { get; set; }

        public void Reap(object doomedObject)
        {
            if (doomedObject == null || !_beingReaped.Add(doomedObject))
                return;
            try
            {
                List<FinalFarewell> farewells;
                if (_farewells.TryGetValue(doomedObject, out farewells))
                {
                    _farewells.Remove(doomedObject);
                    foreach (FinalFarewell farewell in farewells)
                        farewell(doomedObject);
                }

                var disposable = doomedObject as IDisposable;
                if (disposable != null && !_alreadyCleaned.Contains(doomedObject))
                {
                    try
                    {
                        disposable.Dispose();
                    }
                    catch (Exception e)
                    {
                        TelnetLog.Fail("Dispose of " + doomedObject.GetType().Name + " failed: " + e.Message);
                    }
                }
            }
            finally
            {
                _alreadyCleaned.Remove(doomedObject);
                _eventuallyDoomed.Remove(doomedObject);
                _beingReaped.Remove(doomedObject);
            }
        }

        public void SubscribeForFuneralInvitation(object doomedObject, FinalFarewell callback)
        {
            List<FinalFarewell> farewells;
            if (!_farewells.TryGetValue(doomedObject, out farewells))
            {
                farewells = new List<FinalFarewell>();
                _farewells.Add(doomedObject, farewells);
            }
            farewells.Add(callback);
        }

        public void WarnOfApocalypseImminent()
        {
            IsApocalypse = true;
        }

        /// <summary>
        /// Reaps every object that was handed to EnsureEventualDoom, the latest first.
        /// </summary>
        public void BeginApocalypse()
        {
            IsApocalypse = true;
            while (_eventuallyDoomed.Count > 0)
                Reap(_eventuallyDoomed[_eventuallyDoomed.Count - 1]);
        }

        /// <summary>
        /// The object has already cleaned itself up: reaping it will not call its Dispose again.
        /// </summary>
        public void MarkAsAlreadyDone(object doomedObject, CleanupMethod method)
        {
            _alreadyCleaned.Add(doomedObject);
        }

        /// <summary>
        /// The callback has already done its work: reaping the object will not call it again.
        /// </summary>
        public void MarkAsAlreadyDone(object doomedObject, FinalFarewell method)
        {
            List<FinalFarewell> farewells;
            if (_farewells.TryGetValue(doomedObject, out farewells))
                farewells.RemoveAll(f => f == method);
        }

        public void EnsureEventualDoom(object doomedObject)
        {
            if (!_eventuallyDoomed.Contains(doomedObject))
                _eventuallyDoomed.Add(doomedObject);
        }

        public bool IsObjectBeingReaped(object possiblyDoomedObject)
        {
            return possiblyDoomedObject != null && _beingReaped.Contains(possiblyDoomedObject);
        }

        private class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Default = new ReferenceComparer();

            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
