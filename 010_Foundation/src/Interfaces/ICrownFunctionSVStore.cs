/*
 * Keeps a store of function state variables. Venue explorer items are tried for adding and keys
 * for removal, and the store saves to and resets from an XElement. It answers preset numbers, the
 * child preset SVs of a group SV and the owning device, and observers subscribe or unsubscribe for
 * FSV name changes.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Foundation.Interfaces
{
    public interface ICrownFunctionSVStore
    {
        void TryAddItemToCrownStore(IVenueExplorerItem item);
        void TryRemoveItemFromCrownStore(IVenueElementKey key);
        ushort GetPresetNumber(IFunctionStateVariable fsv);
        XElement ToXml();
        void ResetFromXml(XElement xmlBlock);
        List<IFunctionStateVariable> GetChildPresetSVsFromGroupSV(IFunctionStateVariable fsv);
        void SubscribeForFSVNameChanges(IObserveCrownFunctionSVStore observer);
        void UnsubscribeForFSVNameChanges(IObserveCrownFunctionSVStore observer);
        INode GetDeviceFromFunctionSV(IFunctionStateVariable fsv);
    }
}
