/*
 * Base for the mode messages; it carries CallingMode as an Enum.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IModeChangedMessage
    {
        Enum CallingMode { get; }
    }
}
