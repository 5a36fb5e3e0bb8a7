/*
 * Models one link folder as a keyed, nameable, XML-serializable set of child component keys. It
 * supports add, remove, contains and enumerate operations and an undoable rename.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IHiQnetLinkFolderModel : ILinqXml, IHiQnetLinkFolderModelUndo, IHaveKey<IVenueElementKey>, INameable
    {
        void AddChildComponent(IVenueElementKey componentKey);
        void RemoveChildComponent(IVenueElementKey componentKey);
        bool ContainsChildComponent(IVenueElementKey componentKey);
        IEnumerable<IVenueElementKey> GetAllChildComponents();
    }
}
