/*
 * Gets and sets a Guid used as the implementer's key.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IHaveGuidKey
    {
        Guid Key { get; set; }
    }
}
