using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using Utilities;
using Foundation;
using Foundation.Interfaces;
using Caliburn.Micro;
using System.Xml;

namespace NetworkUtils
{
    public class ImportRALRAREXEventLogServerController : ImportRALRAREXEventLogController
    {
        #region Attributes

        private INode _node;
        private IHiQnetServerDevice _lanraVelServer;
        private IIQMessaging _messaging;

        bool _eventRequested;
        string _eventLogDownloadFileName = string.Empty;

        #endregion // Attributes

        #region Construction/Destruction

        public ImportRALRAREXEventLogServerController(IFTPClientFactory ftpClientFactory,
            UInt16 nodeID, IPAddress ftpServer, ISynchronizeInvoke sync, INode node) : base(ftpClientFactory, nodeID, ftpServer, sync)
        {
            _node = node;
            _lanraVelServer = _node as IHiQnetServerDevice;
            IDiscoveryManager DiscoveryManager = IoC.Get<IDiscoveryManager>();
            _messaging = DiscoveryManager.NetMessaging;

            FTP_USERNAME = _node.GetDefaultFTPUsername();
            FTP_PASSWORD = _node.GetDefaultFTPPassword();
            SUCCESS_DOWNLOAD_INTERVAL_SECS = 300;

            // This subscription is removed in Dispose; without that, the shared messaging object
            // would keep this controller alive.
            _messaging.ReceiveGetAttributesInfo += MessagingReceiveGetAttributesInfo;

            // Before we run client/server check if an active server, as clients do not import event logs from a meteruc.
            if (ApplicationState.IsServer)
            {
                // If not an active server are we a venue server?
                if (!_lanraVelServer.PerformVenueFunctions)
                {
                    // Suspend the event download for this server...
                    EventDownloadSuspended = true;
                    // An active server that does not perform venue functions stops here, leaving
                    // downloads suspended.
                    return;
                }
            }
            else
            {
                // Suspend the event download for this client. Client servers do not
                // have an event log...
                EventDownloadSuspended = true;
            }
        }

        /// <summary>
        /// Reverses the suspension set in the constructor under the same conditions, then
        /// unsubscribes before the base class releases its resources.
        /// </summary>
        public override void Dispose()
        {
            if (ApplicationState.IsServer)
            {
                if (_lanraVelServer != null && !_lanraVelServer.PerformVenueFunctions)
                {
                    EventDownloadSuspended = false;
                }
            }
            else
            {
                EventDownloadSuspended = false;
            }

            _messaging.ReceiveGetAttributesInfo -= MessagingReceiveGetAttributesInfo;

            base.Dispose();
        }

        #endregion // Construction/Destruction

        #region Event Handlers

        protected override void TimerTick(object sender, EventArgs e)
        {
            // A new request goes out only when none is pending and no file name is waiting to be
            // downloaded.
            if (!_eventRequested && string.IsNullOrWhiteSpace(_eventLogDownloadFileName))
            {
                RequestEventLogFromServer();
            }
        }

        #endregion  // Event Handlers

        #region Private Methods
        protected override int ImportReceivedLogs(FTPEventArgs e)
        {
            int logCount = 0;

            using (XmlTextReader xtr = new XmlTextReader(e.Message))
            {
                // Blocks external DTD and entity resolution, so only the downloaded file itself is
                // read.
                xtr.XmlResolver = null;

                EventLog.LogEntry log;
                while (xtr.Read())
                {
                    // Stops at the closing root element, so any trailing content after it is
                    // ignored.
                    if (xtr.NodeType == XmlNodeType.EndElement && string.Equals(xtr.Name, "ContrioEvents"))
                    {
                        break;
                    }


                    // Self-closing Event elements are skipped, so they are neither logged nor
                    // counted.
                    if ((!xtr.IsEmptyElement) && xtr.NodeType == XmlNodeType.Element && xtr.Name == "Event")
                    {
                        // Log it
                        log = new EventLog.LogEntry();

							  // Each attribute that fails to parse leaves that field at its
							  // default value and does not reject the entry.
							  int eventID;
							  if (int.TryParse(xtr.GetAttribute("EventID"), out eventID))
							  {
								  log.EventID = eventID;
							  }

							  DateTime dt;
							  if (DateTime.TryParse(xtr.GetAttribute("DateTime"), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None,
								  out dt))
							  {
								  log.DateTime = dt;
							  }

							  ushort node;
							  if (ushort.TryParse(xtr.GetAttribute("Address"), out node))
							  {
								  log.Node = node;
							  }

							  EventLog.logType type;
							  if (Enum.TryParse<EventLog.logType>(xtr.GetAttribute("Type"), out type))
							  {
								  log.Type = type;
							  }

							  EventLog.logCategory category;
							  if (Enum.TryParse<EventLog.logCategory>(xtr.GetAttribute("Category"), out category))
							  {
								  log.Category = category;
							  }

							  EventLog.logPriority priority;
							  if (Enum.TryParse<EventLog.logPriority>(xtr.GetAttribute("Priority"), out priority))
							  {
								  log.Priority = priority;
							  }

							  log.EventName = xtr.GetAttribute("Name");

							  int index;
							  if (int.TryParse(xtr.GetAttribute("DeviceEventCategoryID"), out index))
							  {
								  log.DeviceEventCategoryID = index;
							  }

							  log.GroupName = xtr.GetAttribute("GroupName");
							  log.EventDetail = string.Empty;

							  // Advances one node, so Details is only picked up when it is the
							  // very first child of Event; whitespace before it means no detail is
							  // read.
							  xtr.Read();

							  if (xtr.NodeType == XmlNodeType.Element && xtr.Name == "Details" && !xtr.IsEmptyElement)
							  {
								  log.EventDetail = xtr.ReadInnerXml();
							  }

							  EventLog.TeltaNexLog.Log(log);

							  ++logCount;
						  }
					 }
				 }

            // The downloaded file is deleted once parsing finishes, so each download is imported
            // only once.
            File.Delete(e.Message);

            return logCount;
        }

        #endregion  // Private Methods

        #region Event Handlers

        void EventLogDownloaderDownloadCompleted(object sender, FTPEventArgs e)
        {
            // Unsubscribes first because the handler is added again for every download; without
            // this, the next completion would run it twice.
            _eventLogDownloader.DownloadCompleted -= EventLogDownloaderDownloadCompleted;

            // No error (?)
            if (e.Error == null && !e.Cancelled)
            {
                // Set last time event log version was downloaded successfully.

                _lanraVelServer.LastEventDownloadedOn = DateTime.Now;
            }

            // Query server for SvFuncLastMsgLogRevNum. Event log download is completed after
            // this method returns...

            _messaging.SendGetAttributes(new UInt16[] { 40963 }, new IQNetAddress(_node.IQAddress));
        }

        #endregion  // Event Handlers

        #region Private Methods

        private void RequestEventLogFromServer()
        {
            try
            {
                // Active servers do not request event logs from a meteruc. Event logs are sent
                // from client to meteruc.
                if (ApplicationState.IsServer)
                {
                    return;
                }

                // Convert local time to UTC.
                DateTime lastEventDownloadedOn
                    = TimeZoneInfo.ConvertTimeToUtc(_lanraVelServer.LastEventDownloadedOn, TimeZoneInfo.Local);

                // Request last msg log rev num, which is the ticks of the DateTime.Now on the server.
                // This is the value that is used for the filename of the log file that is sent
                // from the server to the client via FTP...
                ATTRIB_DATA[] attributes = new ATTRIB_DATA[]
                {
                    new ATTRIB_DATA
                    {
                        // Request log via FTP
                        ID = 40961,
                        Type = eSvValueTypes.ATTRIB_TYPE_STRING,
                        Val = lastEventDownloadedOn.Ticks.ToString()
                    }
                };

                _messaging.SendGetAttributesInfo(attributes, new IQNetAddress(_node.IQAddress));
                _eventRequested = true;
            }
            catch
            {
                _eventRequested = false;
            }
        }

        /// <summary>
        /// Handles the reply to RequestEventLogFromServer; the file name it carries starts the FTP
        /// download.
        /// </summary>
        void MessagingReceiveGetAttributesInfo(ATTRIB_DATA[] Attributes, IQNetAddress Dest, IQNetAddress Src, UInt16 Flags)
        {
            if (Attributes == null)
            {
                return;
            }

            // If this listener did not send the request or if this response was sent from a node
            // that this listener did not request a response from, then drop it.
            // And if this listener did send the request and the response is from the right node,
            // then find our response within the impersonated message received.
            if (_eventRequested
                && Src != null && Src.Equals(_node.IQAddress)
                && Dest != null && Dest.Equals(_messaging.MyAddress))
            {
                // Get the msg log rev num
                foreach (ATTRIB_DATA ad in Attributes)
                {
                    if (ad.ID == 40962
                        && ad.Type == eSvValueTypes.ATTRIB_TYPE_STRING
                        && ad.Val != null)
                    {
                        // The pending flag is cleared only when the matching attribute arrives;
                        // any other reply leaves the request pending.
                        _eventRequested = false;
                        _eventLogDownloadFileName = ad.Val as string;
                        break;
                    }
                }

                if (_eventLogDownloader != null && !string.IsNullOrWhiteSpace(_eventLogDownloadFileName))
                {
                    // Receive our download Completed() event.
                    _eventLogDownloader.DownloadCompleted += EventLogDownloaderDownloadCompleted;

                    // Make sure we set the _eventLogDownloadFileName back to string.Empty.
                    InitateEventLogDownload(_eventLogDownloadFileName);
                    // Cleared right after the download starts, so the next timer tick can issue a
                    // new request.
                    _eventLogDownloadFileName = string.Empty;
                }
            }
        }

        #endregion // Private Methods
    }
}
