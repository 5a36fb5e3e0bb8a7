using System.Collections.Generic;
using Foundation.Interfaces;

namespace Foundation
{
    /// <summary>
    /// An object of a device on the HiQnet network: its class, address and state variables.
    /// </summary>
    public interface IHiQnetObject : ISVObject, INameable, IHiQnetThing
    {
        uint Address { get; }

        ushort ClassID { get; }

        bool CanBeObjectLinked { get; }

        IEnumerable<IDeviceStateVariable> GetStateVariables();

        IEnumerable<ushort> GetStateVariableIds();

        IDeviceStateVariable GetStateVariable(ushort id);

        bool ContainsSVID(ushort id);
    }
}
