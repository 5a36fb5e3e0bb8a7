/*
 * Tracks, for each managed thread, a set of keys that thread has marked, so a caller can ask
 * whether the current thread already holds a key before re-entering. Add, query and remove all
 * lock the same dictionary and key on the caller's ManagedThreadId, which keeps one thread's marks
 * apart from another's.
 */
using System.Collections.Generic;
using Utilities.Tools;

namespace Utilities
{
    public class DictionaryRecursionChecker
    {
        private Dictionary<int, HashSet<object>> _threadIDsToObjects = new Dictionary<int, HashSet<object>>();

        public void AddThreadToRecursionChecker(object keyToTrack)
        {
            lock (_threadIDsToObjects)
            {
                _threadIDsToObjects.AddToSetInDictionary(System.Threading.Thread.CurrentThread.ManagedThreadId, keyToTrack);
            }
        }

        public bool IsThreadInRecursionChecker(object keyToTrack)
        {
            lock (_threadIDsToObjects)
            {
                // ContainsKey is checked first so a thread that never added anything gets false
                // instead of an indexer exception.
                return _threadIDsToObjects.ContainsKey(System.Threading.Thread.CurrentThread.ManagedThreadId) &&
                       _threadIDsToObjects[System.Threading.Thread.CurrentThread.ManagedThreadId].Contains(keyToTrack);
            }
        }

        public void RemoveThreadFromRecursionChecker(object keyToTrack)
        {
            lock (_threadIDsToObjects)
            {
                _threadIDsToObjects.RemoveFromSetInDictionary(System.Threading.Thread.CurrentThread.ManagedThreadId, keyToTrack);
            }
        }

    }
}
