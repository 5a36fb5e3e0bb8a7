/*
 * Property bag that carries the services, file names and thread passed together as one argument.
 * It has no behavior beyond plain get and set.
 */
using System;
using System.Threading;

namespace Foundation.Interfaces
{
    public class GoOnlineMainParms
    {
        public INodeAggregator nodeAggregator { get; set; }
        public IDiscoveryManager discoveryManager { get; set; }
        public IWaitOnCompilesToComplete waitOnCompiles { get; set; }
        public IFileSplitter fileSplitter { get; set; }
        /// <summary>
        /// Plain string paths; nothing here checks them for null or validity.
        /// </summary>
        public String designFileName { get; set; }
        public IControlSynchronizationSession synchronizationRequestReporter { get; set; }
        public ICategorizeDevicesBySynchronizationNeeds deviceCategorizer { get; set; }
        public IBuildRecalls buildRecalls { get; set; }
        public IIQMessaging messaging { get; set; }
        public ISubscribeParms subscribeParms { get; set; }
        public String TempFileName { get; set; }
        /// <summary>
        /// Only stores the Thread reference; this class never starts or joins it.
        /// </summary>
        public Thread SaveThread { get; set; }

    }
}
