using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// How a go-online session ended: cancelled, failed with an error, or neither.
    /// </summary>
    public class GoOnlineArgs : EventArgs
    {
        public bool Cancel { get; set; }
        public Exception Error { get; set; }
    }
}
