/*
 * Associates one or several modes with an explorer filter and a multi-select flag; removal takes
 * only the modes, so no filter is needed to undo an association.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IModeToFilterAssociationCollection
    {
        void AddAssociation(Enum[] modes, ExplorerFilter filter, bool isMultiSelectAllowed);
        void AddAssociation(Enum mode, ExplorerFilter filter, bool isMultiSelectAllowed);
        void RemoveAssociation(Enum[] modes);
    }


}
