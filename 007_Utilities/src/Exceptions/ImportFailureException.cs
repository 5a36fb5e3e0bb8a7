using System;

namespace Utilities.Exceptions
{
    /// <summary>
    /// Thrown when a venue import cannot bring in what the file holds.
    /// </summary>
    public class ImportFailureException : Exception
    {
        public ImportFailureException(string message)
            : base(message)
        {
        }
    }
}
