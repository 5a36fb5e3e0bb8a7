/*
 * Dictionary over multi-part keys with two extra lookups. GetItemsByPartialKey collects values
 * whose key parts include every part of the given key, and indexing by a value scans the keys and
 * returns the first match or throws ValueNotFoundException.
 */
using System.Collections.Generic;
using Foundation.Interfaces;

namespace Foundation
{
	public class MultiKeyDictionary<K, T> : Dictionary<K, T> where K : IMultiKey
	{
		public List<T> GetItemsByPartialKey(IMultiKey partialPath)
		{
			List<T> list = new List<T>();

			foreach (K key in this.Keys)
			{
				if (partialPath.Keys.IsSubsetOf(key.Keys))
					list.Add(this[key]);
			}
			return list;
		}

		//Return first key returned that references param
		public K this[T valueInDict]
		{
			get
			{
				foreach (K key in this.Keys)
				{
					if (this[key].Equals(valueInDict))
						return key;
				}
				throw new ValueNotFoundException("Value: " + valueInDict.ToString() + " was not found in the dictionary.");
			}
			set
			{
				this[value] = valueInDict;
			}
		}
	}
}
