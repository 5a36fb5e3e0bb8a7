/*
 * Registers or removes a handler object against a single mode given as an Enum.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IModeEventAggregator
    {
        void Subscribe(Object handler, Enum mode);
        void Unsubscribe(Object hander, Enum mode);
    }
}
