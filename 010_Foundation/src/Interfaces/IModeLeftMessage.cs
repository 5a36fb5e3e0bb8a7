/*
 * A mode-change message that also carries the set of modes entered.
 */
using System;
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IModeLeftMessage : IModeChangedMessage
    {
        HashSet<Enum> ModesEntered { get; }
    }
}
