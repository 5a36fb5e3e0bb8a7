using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// The wire whose completion changed and whether it is now complete.
    /// </summary>
    public class WireConnectionChangedEventArgs : EventArgs
    {
        public WireConnectionChangedEventArgs(IWireSegmentContainer wire, bool isWireComplete)
        {
            Wire = wire;
            IsWireComplete = isWireComplete;
        }

        public IWireSegmentContainer Wire { get; private set; }
        public bool IsWireComplete { get; private set; }
    }
}
