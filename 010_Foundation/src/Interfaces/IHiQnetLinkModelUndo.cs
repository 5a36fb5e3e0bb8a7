/*
 * Declares undoable edits on a link: changing its host virtual device or its link type, attaching
 * or detaching HiQnet things by key, and renaming it.
 */
using System.Collections.Generic;
using Foundation.Enumerations;

namespace Foundation.Interfaces
{
    public interface IHiQnetLinkModelUndo
    {
        void UndoableChangeHost(IVenueElementKey newVDKey);

        void UndoableChangeLinkType(StateVariableLinkTypes newLinkType);

        void UndoableAttachHQThings(IEnumerable<IVenueElementKey> stateVariableKeys);

        void UndoableDetachHQThings(IEnumerable<IVenueElementKey> stateVariableKeys);

        void UndoableRenameLink(string newName);
    }
}
