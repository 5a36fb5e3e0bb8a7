/*
 * Wraps an event log import controller so that starting it means queuing it on the shared
 * throttle, which decides when it actually runs. Stop and Dispose first take the controller out of
 * the throttle and then stop or dispose it. After Dispose the wrapped controller is gone, so Start
 * and Stop throw ObjectDisposedException.
 */
using System;
using System.Net;
using System.ComponentModel;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace NetworkUtils
{
    public class ImportRALRAREXEventLogControllerFacade : IImportRALRAREXEventLogController
	{
        #region Attributes

        /// <summary>
        /// Protected so a subclass can install a different controller through the parameterless
        /// constructor.
        /// </summary>
        protected ImportRALRAREXEventLogController _importRALRAREXEventLogController;

        #endregion // Attributes

        #region Construction/Destruction

        public ImportRALRAREXEventLogControllerFacade(IFTPClientFactory ftpClientFactory, ushort nodeID,
    IPAddress ftpServer, ISynchronizeInvoke sync)
        {
            _importRALRAREXEventLogController = new ImportRALRAREXEventLogController(ftpClientFactory, nodeID, ftpServer, sync);
        }

        /// <summary>
        /// Leaves the field null; a subclass constructor must assign it before Start or Stop is
        /// used.
        /// </summary>
        protected ImportRALRAREXEventLogControllerFacade()
        {
        }

        public void Dispose()
        {
            // A second Dispose finds the field null and does nothing.
            if (_importRALRAREXEventLogController != null)
            {
                ImportRALRAREXEventLogThrottleInitializer.Throttle.RemoveController(_importRALRAREXEventLogController);
                _importRALRAREXEventLogController.Dispose();
                _importRALRAREXEventLogController = null;
            }
        }

        #endregion // Construction/Destruction

        #region Public Methods

        public void Stop()
        {
            if (_importRALRAREXEventLogController == null)
            {
                throw new ObjectDisposedException("ImportRALRAREXEventLogController");
            }

            // Removing it first keeps the queue thread from dequeuing and starting the controller
            // again after it has been stopped.
            ImportRALRAREXEventLogThrottleInitializer.Throttle.RemoveController(_importRALRAREXEventLogController);

            // Stop the download.
            _importRALRAREXEventLogController.Stop();
        }

        public void Start()
        {
            if (_importRALRAREXEventLogController == null)
            {
                throw new ObjectDisposedException("ImportRALRAREXEventLogController");
            }

            // Does not begin the download itself; the throttle's queue thread calls the
            // controller's Start once a session slot is free.
            ImportRALRAREXEventLogThrottleInitializer.Throttle.AddController(_importRALRAREXEventLogController);
        }



        #endregion // Public Methods

        #region IImportRALRAREXEventLogController members

        /// <summary>
        /// The throttle sets this when it queues the controller and clears it when the controller
        /// is removed.
        /// </summary>
        public ImportRALRAREXEventLogThrottle Throttle
        {
            get { return _importRALRAREXEventLogController.Throttle; }
            set { _importRALRAREXEventLogController.Throttle = value; }
        }

        public DateTime EnqueuedTimestamp
        {
            get { return _importRALRAREXEventLogController.EnqueuedTimestamp; }
            set { _importRALRAREXEventLogController.EnqueuedTimestamp = value; }
        }


        #endregion // IImportRALRAREXEventLogController members
    }
}
