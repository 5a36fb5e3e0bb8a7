/*
 * A distinct exception type with no added state. Its four constructors pass a message, an inner
 * exception or serialization data straight to the base Exception, so callers can catch this type
 * on its own.
 */
using System;
using System.Runtime.Serialization;

namespace Foundation.Exceptions
{
    public class AuditionPlaybackException : Exception
    {
        public AuditionPlaybackException()
        {
        }

        public AuditionPlaybackException(string message)
            : base(message)
        {
        }

        protected AuditionPlaybackException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public AuditionPlaybackException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
