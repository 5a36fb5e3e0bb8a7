/*
 * Splits an indexed list of state variables in two. ICustomArrayListFunctionality covers reading:
 * Count, an indexer, IndexOf, and ForEach with or without the index. ICustomArrayList adds
 * enumeration, Add returning an int, Remove, and TryReindexSV, whose bool tells whether the move
 * happened.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    // ReSharper disable once InconsistentNaming
    public interface ICustomArrayList : ICustomArrayListFunctionality, IEnumerable
    {
        int Add(IDeviceStateVariable sv);
        void Remove(IDeviceStateVariable sv);
        bool TryReindexSV(IDeviceStateVariable sv, int index);
    }

    public interface ICustomArrayListFunctionality
    {
        int Count { get; }
        void ForEach(Action<IDeviceStateVariable> svAction);
        void ForEach(Action<int, IDeviceStateVariable> indexAndSVAction);
        IDeviceStateVariable this[int index] { get; }
        int IndexOf(IDeviceStateVariable sv);
    }
}
