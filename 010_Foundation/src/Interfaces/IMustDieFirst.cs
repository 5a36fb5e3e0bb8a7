/*
 * Names, as an Object array, the objects this one is to be reaped before.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IMustDieFirst
    {
        Object[] ReapMeBeforeThese { get; }

    }
}
