/*
 * A mode-change message that also carries the set of modes being entered.
 */
using System;
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IModeLeavingMessage : IModeChangedMessage
    {
        HashSet<Enum> ModesEntering { get; }
    }
}
