/*
 * Adds no state to Exception; each constructor forwards its arguments unchanged, and the protected
 * one restores an instance from serialization data, giving callers a separate type to catch.
 */
using System;
using System.Runtime.Serialization;

namespace Foundation.Exceptions
{
public class RecursionTooDeepException : Exception
	{
        public RecursionTooDeepException()
        {
        }

        public RecursionTooDeepException(string message)
            : base(message)
        {
        }

        protected RecursionTooDeepException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public RecursionTooDeepException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
	}
}
