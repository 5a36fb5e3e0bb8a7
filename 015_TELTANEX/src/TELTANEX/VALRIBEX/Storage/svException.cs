using System;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// A state variable refused a value or text given to it; the widgets that set values catch it
    /// and log it.
    /// </summary>
    public class svException : Exception
    {
        public svException(string message)
            : base(message)
        {
        }
    }
}
