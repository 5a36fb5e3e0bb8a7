/*
 * Exposes the entered Value as a read-only string and a settable IsPosNegEnabled flag.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IOnScreenKeyPad
    {
        Boolean IsPosNegEnabled { get; set; }
        String Value { get; }
    }
}
