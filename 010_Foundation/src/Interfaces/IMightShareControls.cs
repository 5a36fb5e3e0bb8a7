/*
 * Reports through one read-only flag whether an object can share controls.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IMightShareControls
    {
        Boolean CanShareControls { get; }

    }
}
