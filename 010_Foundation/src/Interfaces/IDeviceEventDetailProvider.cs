/*
 * Looks up device events. It maps class names to groups and back, gets one event by group,
 * category and ID, gets a Contrio server event, gets the events of a node or class name, and
 * checks whether a class has events.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IDeviceEventDetailProvider
    {
        IEnumerable<string> GetClassNames(string groupName);

        string GetGroupName(string deviceClassName);

        IDeviceEvent GetDeviceEvent(string group, int category, int eventID);

        IDeviceEvent GetContrioServerEvent(ContrioServerEventIDs eventID);
        IEnumerable<IDeviceEvent> GetDeviceEvents(INode node);
        IEnumerable<IDeviceEvent> GetDeviceEvents(string deviceClassName);

        bool IsDeviceHasEvents(string className);
    }
}
