/*
 * A mode-change message that also carries the set of modes being left.
 */
using System;
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IModeEnteringMessage : IModeChangedMessage
    {
        HashSet<Enum> ModesLeaving { get; }
    }
}
