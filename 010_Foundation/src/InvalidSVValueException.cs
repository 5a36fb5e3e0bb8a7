/*
 * An exception subtype with no extra state; its three constructors forward the message and inner
 * exception to Exception.
 */
using System;

namespace Foundation
{
	public class InvalidSVValueException : Exception
	{
		public InvalidSVValueException()
		{
		}

		public InvalidSVValueException(string message)
			: base(message)
		{
		}

        public InvalidSVValueException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
