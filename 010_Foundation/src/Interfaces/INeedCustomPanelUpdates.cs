
/*
 * A processing object that takes a new value together with the name of the property it belongs to.
 */
namespace Foundation.Interfaces
{
    public interface INeedCustomPanelUpdates : IProcessingObject, ISoundwebLondonObject
    {
        void UpdateCustomProperties(object newValue, string propertyName);
    }
}
