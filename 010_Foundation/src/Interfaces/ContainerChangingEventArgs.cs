using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// The wire a piece is leaving and the wire it is joining.
    /// </summary>
    public class ContainerChangingEventArgs : EventArgs
    {
        public ContainerChangingEventArgs(IWireSegmentContainer oldContainer, IWireSegmentContainer newContainer)
        {
            OldContainer = oldContainer;
            NewContainer = newContainer;
        }

        public IWireSegmentContainer OldContainer { get; private set; }
        public IWireSegmentContainer NewContainer { get; private set; }
    }
}
