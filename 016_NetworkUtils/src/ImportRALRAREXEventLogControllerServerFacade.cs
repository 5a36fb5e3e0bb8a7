/*
 * Same facade, but built through the protected base constructor so it installs a server controller
 * that also takes the node; Start, Stop and Dispose then route it through the shared throttle as
 * before.
 */
using System;
using System.Net;
using System.ComponentModel;
using Foundation;
using Foundation.Interfaces;
using NetworkUtils;
using Utilities;

namespace NetworkUtils
{
    public class ImportRALRAREXEventLogControllerServerFacade : ImportRALRAREXEventLogControllerFacade
    {
        #region Construction/Destruction

        public ImportRALRAREXEventLogControllerServerFacade(
            IFTPClientFactory ftpClientFactory,
            UInt16 nodeID, IPAddress ftpServer, ISynchronizeInvoke sync, INode node)
        {
            _importRALRAREXEventLogController 
                = new ImportRALRAREXEventLogServerController(ftpClientFactory, nodeID, ftpServer, sync, node);
        }

        #endregion // Construction/Destruction
    }
}
