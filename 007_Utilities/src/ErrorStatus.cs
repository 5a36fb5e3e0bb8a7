namespace Utilities
{
    /// <summary>
    /// The outcome of a check: whether it failed, and the message that says why.
    /// </summary>
    public class ErrorStatus
    {
        public ErrorStatus()
        {
            ErrorMessage = string.Empty;
        }

        public ErrorStatus(string errorMessage)
        {
            HasError = true;
            ErrorMessage = errorMessage;
        }

        public bool HasError { get; private set; }

        public string ErrorMessage { get; private set; }
    }
}
