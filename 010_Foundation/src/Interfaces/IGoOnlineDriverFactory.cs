/*
 * Builds go-online drivers from a parameter bundle that CreateGoOnlineDriverParms assembles from
 * discovery, recall, file-splitting, subscription and venue collaborators plus a UI synchronizer.
 * The factory also exposes the application menu view model and cancels the previous driver.
 */
using System.ComponentModel;

namespace Foundation.Interfaces
{
    public interface IGoOnlineDriverFactory
    {
        IGoOnlineDriver CreateGoOnlineDriver(IGoOnlineDriverParms parms);
        IGoOnlineDriverParms CreateGoOnlineDriverParms(bool isUnitTesting, INodeAggregator ncm, IDiscoveryManager dm, ISynchronizeInvoke gui, IBuildRecalls buildRecalls, IFileSplitter fileSplitter, ISubscribeParms subscribeParms, IVenueFile venueFile);

        IApplicationMenuViewModel GetApplicationMenuViewModelInstance();

        void CancelAndDisposeOldGoOnlineMain();
    }
}
