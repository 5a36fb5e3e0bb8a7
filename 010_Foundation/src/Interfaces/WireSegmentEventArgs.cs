using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// The segment being added to or removed from a wire.
    /// </summary>
    public class WireSegmentEventArgs : EventArgs
    {
        public WireSegmentEventArgs(IWireSegment segment)
        {
            Segment = segment;
        }

        public IWireSegment Segment { get; private set; }
    }
}
