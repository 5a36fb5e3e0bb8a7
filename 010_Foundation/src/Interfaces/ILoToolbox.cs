

/*
 * Toolbox contract that runs ShowLOsFor on a device and adds or removes items keyed by group name
 * and LogicObjectType.
 */
namespace Foundation.Interfaces
{
    public interface ILoToolbox : IReapOnlyOnApplicationClose
    {
        void ShowLOsFor(ISoundwebLondonNode device);
        void AddItem(string groupName, LogicObjectType logicObjectType);
        void AddItem(string groupName, LogicObjectType logicObjectType, int index);
        void RemoveItem(string groupName, LogicObjectType logicObjectType);
    }
}
