using System.Collections.Generic;

namespace Utilities.Tools
{
    /// <summary>
    /// Dictionaries that hold a set of values per key.
    /// </summary>
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Adds the value to the key's set, making the set when the key has none.
        /// </summary>
        public static void AddToSetInDictionary<TKey, TValue>(this Dictionary<TKey, HashSet<TValue>> dictionary, TKey key, TValue value)
        {
            HashSet<TValue> set;
            if (!dictionary.TryGetValue(key, out set))
            {
                set = new HashSet<TValue>();
                dictionary.Add(key, set);
            }
            set.Add(value);
        }

        /// <summary>
        /// Removes the value from the key's set and drops the key once its set is empty.
        /// </summary>
        public static void RemoveFromSetInDictionary<TKey, TValue>(this Dictionary<TKey, HashSet<TValue>> dictionary, TKey key, TValue value)
        {
            HashSet<TValue> set;
            if (dictionary.TryGetValue(key, out set))
            {
                set.Remove(value);
                if (set.Count == 0)
                {
                    dictionary.Remove(key);
                }
            }
        }

        /// <summary>
        /// Removes every entry the predicate matches.
        /// </summary>
        public static void RemoveAll<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, System.Func<KeyValuePair<TKey, TValue>, bool> match)
        {
            foreach (var entry in new List<KeyValuePair<TKey, TValue>>(dictionary))
            {
                if (match(entry))
                {
                    dictionary.Remove(entry.Key);
                }
            }
        }

        /// <summary>
        /// The key's value, or the type's default when the key has none.
        /// </summary>
        public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : default(TValue);
        }
    }
}
