/*
 * Holds the object model that an explorer item is built for. The model is set once in the
 * constructor and has no public setter.
 */
using Foundation;
using TELTANEX.VALRIBEX.Storage.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    public class ObjectExplorerItemData : IObjectExplorerItemData
    {
        public IHiQnetObject Model { get; private set; }

        public ObjectExplorerItemData(IHiQnetObject obj)
        {
            Model = obj;
        }
    }
}
