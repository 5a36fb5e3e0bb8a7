/*
 * Tracks compiler results for one audio node: a warning report per processing object and a list of
 * node-level error records. The constructor subscribes to the audio device and node events, then
 * builds a report for each processing object already on the device. Later objects are added or
 * dropped through the device's add and remove events. When a compile finishes, each report is
 * given the warnings whose address matches its object, the error records are rebuilt, and
 * listeners are told the node id. GetCompilerRecords flattens everything into one list, and
 * Dispose unsubscribes and disposes the reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;

namespace Venue.ViewModels
{
    public class AudioDeviceCompilerReport : IDisposable
    {
        private readonly INodeEvents _nodeEvents;
        private IAudioVirtualDevice _audioDevice;
        private IHiQnetObjectCollectionManager _hqObjectManager;
        private Guid _nodeId;
        /// <summary>
        /// Keyed by processing-object key; each entry pairs the object with the report that owns
        /// its warning records.
        /// </summary>
        private Dictionary<IVenueElementKey, Tuple<IProcessingObject, PoCompilerReport>> _ralrarexDeviceCompilerReports;

        /// <summary>
        /// Raised with NodeId after every compile finishes, once the warnings and errors have been
        /// refreshed.
        /// </summary>
        public event OnDeviceCompilerErrorsChanged OnDeviceCompilerErrorsChanged;
        /// <summary>
        /// Rebuilt from scratch on each compile, so it only ever holds errors from the latest
        /// compile.
        /// </summary>
        private List<ICompilerRecord> _compilerErrors;
        private ISoundwebLondonNode _soundwebLondonNode;

        /// <summary>
        /// Static, so it is shared by every instance; maps each error to a description text and an
        /// image slot.
        /// </summary>
        public static Dictionary<CompileError, Tuple<string, BitmapImage>> _errorImages;

        /// <summary>
        /// Fills the shared table once; later calls, including those from other instances, return
        /// at once because the table already exists. Every entry's image is null, so error records
        /// built from it carry no image.
        /// </summary>
        private void UpdateCompilerErrorResources()
        {

            if (_errorImages != null)
            {
                return;
            }

            _errorImages = new Dictionary<CompileError, Tuple<string, BitmapImage>>();
            _errorImages.Add(CompileError.IncorrectVersion, new Tuple<string, BitmapImage>("IncorrectVersion", null));
            _errorImages.Add(CompileError.DSPPercentageExceeded, new Tuple<string, BitmapImage>("MaxCompilePercentageExceeded", null));
            _errorImages.Add(CompileError.AudioNetworkPercentageExceeded, new Tuple<string, BitmapImage>("DantePercentageExceeded", null));
            _errorImages.Add(CompileError.AVBPercentageExceeded, new Tuple<string, BitmapImage>("AVBPercentageExceeded", null));
            _errorImages.Add(CompileError.ResultsXmlParseFailed, new Tuple<string, BitmapImage>("ResultsXMLParseFailed", null));
            _errorImages.Add(CompileError.ConfigXmlParseFailed, new Tuple<string, BitmapImage>("ConfigXMLParseFailed", null));
            _errorImages.Add(CompileError.Unknown, new Tuple<string, BitmapImage>("UnknownError", null));
        }

        public AudioDeviceCompilerReport(ISoundwebLondonNode soundwebLondonNode, INodeEvents nodeEvents, IHiQnetObjectCollectionManager hqObjectManager)
        {
            _soundwebLondonNode = soundwebLondonNode;
            _nodeId = soundwebLondonNode.AudioGuid;
            _audioDevice = (soundwebLondonNode).GetVirtualDevice(WireSurfaceType.Audio) as IAudioVirtualDevice;
            _hqObjectManager = hqObjectManager;
            _nodeEvents = nodeEvents;
            EventsRegistration(true);

            // The constructor adds the existing processing objects with AddPo, so objects present
            // before the first add event are tracked too.
            _ralrarexDeviceCompilerReports = new Dictionary<IVenueElementKey, Tuple<IProcessingObject, PoCompilerReport>>();
            _compilerErrors = new List<ICompilerRecord>();
            if (_audioDevice != null && _audioDevice.WirableObjects.Count() > 0)
            {
                foreach (var obj in _audioDevice.WirableObjects)
                {
                    AddPo(obj);
                }

            }
            UpdateCompilerErrorResources();

        }


        /// <summary>
        /// Warnings are grouped by the integer in Item2 and matched against each tracked object's
        /// hardware address. For example, warnings at addresses 5, 5 and 7 give the object at
        /// address 5 two tuples. The object at address 9 gets an empty list, which replaces its
        /// previous warnings.
        /// </summary>
        void AudioDeviceCompileFinished(CompileResultEventArgs e)
        {
            var parsedWarnings = e.ParseWarnings
                .GroupBy(w => w.Item2);

            foreach (var ralrarexDeviceCompilerReport in _ralrarexDeviceCompilerReports)
            {
                var key = ralrarexDeviceCompilerReport.Key;
                var hardwareKey = _hqObjectManager.FindObjectByKey(key);

                if (hardwareKey == null)
                {
                    TelnetLog.Fail("Could not find object from compiled results");
                    // Stops the whole loop, so reports after the unmatched one keep the warnings
                    // they already had.
                    break;
                }

                var address = hardwareKey.Address;

                var deviceWarnings = parsedWarnings.FirstOrDefault(k => k.Key == address);
                var warnings = deviceWarnings == null ? new List<Tuple<string, int, string, List<Guid>>>() : deviceWarnings.ToList();

                ralrarexDeviceCompilerReport.Value.Item2.UpdatePoCompilerReport(warnings);
            }

            _compilerErrors.Clear();

            // The status values must be keys of the shared error table, or the indexer in
            // CreatErrorCompilerRecord throws KeyNotFoundException.
            foreach (var status in e.CompilerErrors)
            {
                _compilerErrors.Add(CreatErrorCompilerRecord(status));
            }

            if (OnDeviceCompilerErrorsChanged != null)
            {
                OnDeviceCompilerErrorsChanged(NodeId);
            }
           
        }

        private ICompilerRecord CreatErrorCompilerRecord(CompileError status)
        {
            ICompilerRecord compilerRecord = new ErrorCompilerRecord(_soundwebLondonNode);
            compilerRecord.ConnectionStatusDescription = _errorImages[status].Item1;
            compilerRecord.ConnectionStatusImage = _errorImages[status].Item2;
            // Same "Address: Name" format as UpdateCompilerDeviceName, for example "3: Stage".
            compilerRecord.BluDeviceName = _soundwebLondonNode.Address + ": " + _soundwebLondonNode.Name;

            return compilerRecord;
        }


        public Guid NodeId
        {
            get { return _nodeId; }
        }

        /// <summary>
        /// Returns a new list each call, but the records inside it are the live ones held by the
        /// reports. Object warnings come first, in dictionary order, followed by the node's error
        /// records.
        /// </summary>
        public List<ICompilerRecord> GetCompilerRecords()
        {
            var compilerRecords = new List<ICompilerRecord>();

            // proccess object warnings
            foreach (var processingObject in _ralrarexDeviceCompilerReports.Values)
            {
                foreach (var warning in processingObject.Item2.CompilerRecords)
                {
                    if (warning.Value.Count > 0)
                    {
                        compilerRecords.AddRange(warning.Value);
                    }
                }
            }

            compilerRecords.AddRange(_compilerErrors);

            return compilerRecords;
        }

        /// <summary>
        /// Subscribes when passed true and unsubscribes the same handlers when passed false. Both
        /// the device and the node events are skipped when null.
        /// </summary>
        private void EventsRegistration(bool isRegister)
        {
            if (isRegister)
            {
                if (_audioDevice != null)
                {
                    _audioDevice.WirableObjectsAdded += OnPoAdded;
                    _audioDevice.WirableObjectsRemoved += OnPoRemoved;
                    _audioDevice.CompileFinished += AudioDeviceCompileFinished;
                }

                if (_nodeEvents != null)
                {
                    _nodeEvents.ElementNameChanged += OnNodeElementNameChanged;
                    _nodeEvents.LegacyNodeAddressChanged += OnNodeAddressChanged;
                }
            }
            else
            {
                if (_audioDevice != null)
                {
                    _audioDevice.WirableObjectsAdded -= OnPoAdded;
                    _audioDevice.WirableObjectsRemoved -= OnPoRemoved;
                    _audioDevice.CompileFinished -= AudioDeviceCompileFinished;
                }
                if (_nodeEvents != null)
                {
                    _nodeEvents.ElementNameChanged -= OnNodeElementNameChanged;
                    _nodeEvents.LegacyNodeAddressChanged -= OnNodeAddressChanged;
                }
            }
     
        }

        /// <summary>
        /// Refreshes names only when this node's current address equals the new address, which
        /// ignores renumbering of other nodes.
        /// </summary>
        void OnNodeAddressChanged(ushort nodeaddressold, ushort nodeaddressnew)
        {
            if (_soundwebLondonNode.Address == nodeaddressnew)
            {
                UpdateCompilerDeviceName();
            }
        }

        void OnNodeElementNameChanged(IVenueItem item, string oldname, string newname)
        {
            var soundwebLondonNode = item as ISoundwebLondonNode;

            // Interfaces cannot overload ==, so this is a reference check for this exact node.
            if (soundwebLondonNode != null && _soundwebLondonNode == soundwebLondonNode)
            {
                UpdateCompilerDeviceName();
            }
        }

        /// <summary>
        /// Pushes the new "Address: Name" label into every object report and every error record, so
        /// displayed rows follow renames and renumbering.
        /// </summary>
        private void UpdateCompilerDeviceName()
        {
            var bluDeviceName = _soundwebLondonNode.Address + ": " + _soundwebLondonNode.Name;
            foreach (var rep in _ralrarexDeviceCompilerReports)
            {
                rep.Value.Item2.UpdateDeviceName(bluDeviceName);
            }

            foreach (var errorRecord in _compilerErrors)
            {
                errorRecord.BluDeviceName = bluDeviceName;
            }
        }

        private void OnPoAdded(object sender, ListChangedEventArgs<IWirableModel> e)
        {
            foreach (var item in e.AddedItems)
            {
                AddPo(item);
            }
        }

        /// <summary>
        /// Only processing objects that are not default objects get a report. Dictionary.Add throws
        /// ArgumentException if the same key is added twice.
        /// </summary>
        private void AddPo(IWirableModel listChangedEventArg)
        {
            var po = listChangedEventArg as IProcessingObject;
            if (po == null || po.IsDefaultObject) return;

            var report = new PoCompilerReport(po, _nodeEvents);
            report.FeedbackSelectionChanged += FeedbackCompilerSelectionChanged;
            _ralrarexDeviceCompilerReports.Add(po.Key, new Tuple<IProcessingObject, PoCompilerReport>(po, report ));

        }

        /// <summary>
        /// Walks a feedback path across objects. It finds the first input port of this object whose
        /// key is still in the list and sets feedback selection on that port's complete wires. That
        /// key is removed, and the walk recurses into each object feeding that port through a
        /// Source connection. Each level removes one key, so the depth never exceeds the list
        /// length. Example: ports [A, B]; this object's input A matches, its wires are set, and the
        /// upstream object is searched with [B].
        /// </summary>
        private void FeedbackCompilerSelectionChanged(bool isSelected, IVenueElementKey poKey, List<IVenueElementKey> feedbackPorts = null)
        {
            if (feedbackPorts == null)
            {
                return;
            }

            // The list is copied because keys are removed below, which keeps the caller's list
            // unchanged across sibling recursions.
            var portKeys = new List<IVenueElementKey>(feedbackPorts);
            Tuple<IProcessingObject, PoCompilerReport> tuple;

            // An untracked key leaves tuple null, and the method then does nothing.
            _ralrarexDeviceCompilerReports.TryGetValue(poKey, out tuple);
            IWireDock portDock = null;
            if (tuple != null)
            {
                foreach (var inputPortDock in tuple.Item1.Inputs)
                {
                    if (portKeys.Contains(inputPortDock.Key))
                    {
                        portDock = inputPortDock;
                        foreach (IWayPoint wayPoint in inputPortDock.AttachedWayPoints)
                        {
                            var wireSegmentContainer = wayPoint.ContainerWire;
                            if (wireSegmentContainer.IsWireComplete)
                            {
                                wireSegmentContainer.FeedbackSelection(isSelected);
                            }
                        }
                        portKeys.Remove(inputPortDock.Key);
                        break;
                    }
                }

                // The count differs only if a port matched and was removed, so the walk continues
                // upstream only after progress.
                if (portKeys.Count != feedbackPorts.Count && portDock != null)
                {

                    foreach (var connection in portDock.Connections)
                    {
                        if (connection.Direction.Equals(ConnectorDirection.Source))
                        {
                            var po = _hqObjectManager.FindObjectByKey(connection.ObjectKey) as ISoundwebLondonObject;
                            if (po != null)
                            {
                                FeedbackCompilerSelectionChanged(isSelected, po.Key, portKeys);
                            }
                        }

                    }
                }

            }
        }



        private void OnPoRemoved(object sender, ListChangedEventArgs<IWirableModel> e)
        {
            foreach (var item in e.RemovedItems)
            {
                var po = item as IProcessingObject;
                if (po != null && !po.IsDefaultObject)
                {
                    Tuple<IProcessingObject, PoCompilerReport> tuple;
                    if (_ralrarexDeviceCompilerReports != null && _ralrarexDeviceCompilerReports.TryGetValue(po.Key, out tuple) && tuple != null)
                    {
                        // The handler is detached and the report disposed before removal, so a
                        // dropped object's report no longer raises feedback selection into this
                        // instance.
                        tuple.Item2.FeedbackSelectionChanged -= FeedbackCompilerSelectionChanged;
                        tuple.Item2.Dispose();
                        _ralrarexDeviceCompilerReports.Remove(po.Key);
                    }
                }
            }

        }



        /// <summary>
        /// Unsubscribes and disposes every report, then detaches from the device and node events.
        /// </summary>
        public void Dispose()
        {
            foreach (var report in _ralrarexDeviceCompilerReports)
            {
                report.Value.Item2.FeedbackSelectionChanged -= FeedbackCompilerSelectionChanged;
                report.Value.Item2.Dispose();
            }

            EventsRegistration(false);
        }
    }
}
