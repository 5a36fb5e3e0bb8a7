using System.Collections.Generic;

namespace Utilities
{
    /// <summary>
    /// A dictionary holding a set of values per key. Add puts one value in the key's set; the key
    /// goes once RemoveValue has taken its last value.
    /// </summary>
    public class MultiValueDictionary<TKey, TValue> : Dictionary<TKey, HashSet<TValue>>
    {
        public void Add(TKey key, TValue value)
        {
            HashSet<TValue> values;
            if (!TryGetValue(key, out values))
            {
                values = new HashSet<TValue>();
                base.Add(key, values);
            }
            values.Add(value);
        }

        public bool RemoveValue(TKey key, TValue value)
        {
            HashSet<TValue> values;
            if (!TryGetValue(key, out values) || !values.Remove(value))
            {
                return false;
            }
            if (values.Count == 0)
            {
                Remove(key);
            }
            return true;
        }

        public bool ContainsValue(TKey key, TValue value)
        {
            HashSet<TValue> values;
            return TryGetValue(key, out values) && values.Contains(value);
        }
    }
}
