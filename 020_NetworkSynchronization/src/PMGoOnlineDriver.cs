/*
 * Drives one PMGoOnlineMain session at a time for the PM go-online path.
 * BeginSynchronizationSession cancels and disposes any current session, then builds a new one from
 * the constructor's parameters and the caller's reporter and categorizer, subscribes to it and
 * starts it. When the session reports completion, its results are logged according to the outcome,
 * and GoOnlineArgs are marshalled to each TaskCompleted subscriber through the synchronizer.
 * Dispose drops all subscribers and cancels the session.
 */
using EventLog;
using Foundation.Interfaces;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace NetworkSynchronization
{
    public class PMGoOnlineDriver : IGoOnlineDriver
    {
        PMGoOnlineMain _pmGoOnline;
        Foundation.Interfaces.INodeAggregator _nodeAggregator;
        IDiscoveryManager _discoveryManager;
        ISynchronizeInvoke _synchronizer;
        IPMGoOnlineDriverFactory _factory;
        IPMNetworkSyncEvents _pmNetworkSyncEvents;
        /// <summary>
        /// Backing delegate for TaskCompleted; Dispose sets it to null, which drops every
        /// subscriber.
        /// </summary>
        private event EventHandler<GoOnlineArgs> _taskCompleted;
        ISubscribeParms _subscriberParms;
        IIQMessaging _messaging;
        private delegate void DisposeGoOnlineDelegate(bool cancel);

        public PMGoOnlineDriver(IPMGoOnlineDriverParms parms)
        {
            if (parms == null )
            {
                throw new ArgumentNullException("GoOnlineDriver constructor");
            }
            // Only parms itself is checked. Reading parms.Messaging below needs
            // parms.DiscoveryManager to be set.
            _subscriberParms = parms.SubscribeParms;
            _nodeAggregator = parms.NodeAggregator;
            _discoveryManager = parms.DiscoveryManager;
            _messaging = parms.Messaging;
            _synchronizer = parms.Synchronizer;
            _factory = parms.PMGoOnlineDriverFactory;
            _pmNetworkSyncEvents = parms.NetworkSyncEvents;
        }

        public void Dispose()
        {
            _taskCompleted = null;
            // Both handlers are detached before the session is cancelled and disposed, so anything
            // the session raises afterwards does not reach this driver.
            var session = _pmGoOnline;
            if (session != null)
            {
                session.TaskCompleted -= _goOnline_TaskCompleted;
                session.WorkUnitCompleted -= goOnline_WorkUnitCompleted;
                DisposeGoOnline(true);
            }
        }


        private void DisposeGoOnline(bool cancel)
        {
            // With no session of its own, a cancel falls back to clearing the shared
            // PMGoOnlineMain instance through the factory.
            if (_pmGoOnline == null)
            {
                if (cancel)
                {
                    _factory.CancelAndDisposeOldGoOnlineMain();
                }
                return;
            }

            // With cancel false the session is kept, so IsOnline and the result helpers can still
            // read it.
            if (cancel)
            {
                try
                {
                    // A session that is already disposed is ignored, and any other failure is
                    // logged. The session is disposed and released either way.
                    _pmGoOnline.Cancel();
                }
                catch (ObjectDisposedException)
                {
                }
                catch(Exception ex)
                {
                    TeltaNexLog.Log(0, logType.Error, logCategory.FunctionalError, logPriority.High, DateTime.Now, "DisposeGoOnline", ex.ToString());
                }
                _pmGoOnline.Dispose();
                _pmGoOnline = null;
            }

        }

        public void BeginSynchronizationSession(IControlSynchronizationSession parmsynchronizationRequestReporter,
            ICategorizeDevicesBySynchronizationNeeds parmdeviceCategorizer)
        {
            // Cancels and disposes the previous session, or clears the shared instance when there
            // is none, before the new session is built.
            DisposeGoOnline(true);                                  //no more running threads
            _pmGoOnline = new PMGoOnlineMain(new PMGoOnlineMainParms
            {
                nodeAggregator = _nodeAggregator,
                discoveryManager = _discoveryManager,
                synchronizationRequestReporter = parmsynchronizationRequestReporter, 
                deviceCategorizer = parmdeviceCategorizer,
                messaging = _discoveryManager.NetMessaging,
                subscribeParms = _subscriberParms,
                NetworkSyncEvents = _pmNetworkSyncEvents
            });
            // Handlers are attached before Start, so a quick completion is not missed.
            _pmGoOnline.TaskCompleted += _goOnline_TaskCompleted;
            _pmGoOnline.WorkUnitCompleted += goOnline_WorkUnitCompleted;
            _pmGoOnline.Start();

        }

        public void EndSynchronizationSession(bool cancel)
        {
            DisposeGoOnline(cancel);
        }

        public bool IsOnline
        {
            get
            {
                if (_pmGoOnline == null)
                {
                    return false;
                }
                else
                {
                    // Polls the session with a zero timeout; returns false when there is no
                    // session.
                    return _pmGoOnline.Wait(0);
                }
            }
        }//IsOnline

        public event EventHandler<GoOnlineArgs> TaskCompleted
        {
            add
            {
                _taskCompleted += value;
            }
            remove
            {
                _taskCompleted -= value;
            }
        }

        private void _goOnline_TaskCompleted(Object sender, ThreadedActionArgs e)
        {
            var completedArgs = new GoOnlineArgs();    

            // A cancelled run logs its Error-level results, and a failed run also passes on the
            // first result's exception. Otherwise Warning-level results are logged only when
            // auto-matching is done, and nothing is logged if it is not.
            if (e.Cancel)
            {
                completedArgs.Cancel = true;
                var appendResult = AppendResults(ThreadedActionResult.Severity.Error);
                TeltaNexLog.Log(0, logType.Report, logCategory.FunctionalError, logPriority.High, DateTime.Now, "Online cancelled", appendResult.ToString());
            }
            else if ((_pmGoOnline != null) && _pmGoOnline.IsError)
            {
                completedArgs.Error = AppendException();
                var appendResult = AppendResults(ThreadedActionResult.Severity.Error);
                TeltaNexLog.Log(0, logType.Information, logCategory.FunctionalError, logPriority.Normal, DateTime.Now, "Online error", appendResult.ToString());
            }
            else if(_pmNetworkSyncEvents.IsAutoMatchDone)
            {
                var appendResult = AppendResults(ThreadedActionResult.Severity.Warning);
                TeltaNexLog.Log(0, logType.Report, logCategory.FunctionalError, logPriority.High, DateTime.Now, "Online Success", appendResult.ToString());
            }
            // Called with false, so the finished session is kept rather than disposed.
            DisposeGoOnline(false);
            RaiseTaskCompleted(completedArgs);
        }

        private void RaiseTaskCompleted(GoOnlineArgs args)
        {
            var synchronizer = _synchronizer;
            var taskCompleted = _taskCompleted;

            // Without a synchronizer, no subscriber is called. Each subscriber is queued
            // separately with BeginInvoke, so it runs asynchronously on the synchronizer's thread,
            // and one that throws does not stop the others from being queued.
            if (synchronizer != null && taskCompleted != null)
            {
                foreach (Delegate sink in taskCompleted.GetInvocationList())
                {
                    synchronizer.BeginInvoke(sink, new object[] { this, args });
                }
            }
        }


        private Exception AppendException()
        {
            if(_pmGoOnline == null)
            {
                return null;
            }

            // Takes the first result that carries an exception; any later ones are not reported.
            var withError = _pmGoOnline.Result.FirstOrDefault(x => x.Error != null);
            if (withError == null)
            {
                return null;
            }

            return withError.Error; 
        }

        private StringBuilder AppendResults(ThreadedActionResult.Severity severity)
        {
            var result = new StringBuilder();
            if (_pmGoOnline != null)
            {
                // Only results of exactly the given severity are appended, one line each; with no
                // session the builder stays empty.
                foreach (var err in _pmGoOnline.Result.Where(x => x.SeverityLevel == severity))
                {
                    result.AppendLine(err.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// Subscribed alongside TaskCompleted; a finished work unit changes nothing in the driver.
        /// </summary>
        void goOnline_WorkUnitCompleted(object sender, ThreadedActionArgs e)
        {
        }
    }
}
