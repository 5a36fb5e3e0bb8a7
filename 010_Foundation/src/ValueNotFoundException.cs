/*
 * Exception that carries only a message; MultiKeyDictionary's reverse lookup throws it.
 */
using System;

namespace Foundation
{
	public class ValueNotFoundException : SystemException
	{
		public ValueNotFoundException(string message)
			: base(message)
		{
		}
	}
}
