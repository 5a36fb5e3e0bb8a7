/*
 * Reports a changed object with its sender and a UInt64 change type.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IObjectControl
    {
        void ObjectChanged(Object Sender, ISVParent o, UInt64 type);
    }
}
