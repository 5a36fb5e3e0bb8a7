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
    }
}
