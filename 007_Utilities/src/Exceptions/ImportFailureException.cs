using System;

namespace Utilities.Exceptions
{
    /// <summary>
    /// An import of venue elements that could not be completed.
    /// </summary>
    public class ImportFailureException : Exception
    {
        public ImportFailureException(string message)
            : base(message)
        {
        }
    }
}
