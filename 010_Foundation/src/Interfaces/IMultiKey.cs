/*
 * Exposes a HashSet of keys typed as Object, so keys of mixed types can be held.
 */
using System;
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IMultiKey
    {
        HashSet<Object> Keys { get; }
    }
}
