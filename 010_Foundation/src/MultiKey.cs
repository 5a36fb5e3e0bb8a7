using System.Collections.Generic;
using Foundation.Interfaces;

namespace Foundation
{
	/// <summary>
	/// A key made of the given sub-keys, e.g. a partial key to look up a MultiKeyDictionary.
	/// </summary>
	public class MultiKey : IMultiKey
	{
		private readonly HashSet<object> _keys;

		public MultiKey(HashSet<object> keys)
		{
			_keys = keys;
		}

		public HashSet<object> Keys
		{
			get { return _keys; }
		}
	}
}
