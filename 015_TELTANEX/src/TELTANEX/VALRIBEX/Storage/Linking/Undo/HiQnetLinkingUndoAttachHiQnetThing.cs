/*
 * Undoable command that attaches one or more HiQnet things to a link, with Unexecute reversing it;
 * both directions delegate to attach and detach routines inherited from the base class, which
 * receives the link key, the thing keys and the service package.
 */
using Foundation;
using Foundation.Interfaces;
using System.Collections.Generic;

namespace TELTANEX.VALRIBEX.Storage.Linking.Undo
{
    public class HiQnetLinkingUndoAttachHiQnetThing : HiQnetLinkingUndoAttachDetachBase
    {
        /// <summary>
        /// Wraps the single key in a one-element list and forwards to the collection constructor.
        /// </summary>
        public HiQnetLinkingUndoAttachHiQnetThing(IVenueElementKey linkKey, IVenueElementKey addedHQThingKey, IHiQnetLinkServicePackage hqLinkServicePackage)
            : this(linkKey, new List<IVenueElementKey>() { addedHQThingKey }, hqLinkServicePackage)
        {
        }
        public HiQnetLinkingUndoAttachHiQnetThing(IVenueElementKey linkKey, IEnumerable<IVenueElementKey> addedHQThingKeys, IHiQnetLinkServicePackage hqLinkServicePackage)
            : base(linkKey, addedHQThingKeys, hqLinkServicePackage)
        {
        }
        #region ICommand Members
        public override bool Execute()
        {
            return AttachHiQnetThings();
        }
        public override bool Unexecute()
        {
            return DetachHiQnetThings();
        }
        #endregion
    }
}
