/*
 * Declares a mode-change message that also carries the sets of mode labels left and entered.
 */
using System;
using System.Collections.Generic;
using Foundation.Interfaces.Events.Messages;

namespace Foundation.Interfaces.Events.Messages.Base
{
    public interface ISubModeChangedMessage : IModeChangedMessage
    {
        HashSet<Enum> ModesLeft { get; }
        HashSet<Enum> ModesEntered { get; }
    }
}
