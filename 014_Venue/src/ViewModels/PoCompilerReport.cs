/*
 * Holds the compiler warning records for one processing object, grouped by connection status, and
 * rebuilds them from the compiler's error tuples. The constructor fills a shared static table of
 * status keys to description and image pairs once, creates an empty list for each key, and
 * subscribes to the object's name changes. UpdatePoCompilerReport clears and refills the lists,
 * and it routes each feedback record's selection event out through FeedbackSelectionChanged. Name
 * changes are pushed into the records that already exist, and Dispose unsubscribes and empties the
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using Media = System.Windows.Media;

namespace Venue.ViewModels
{
    public class PoCompilerReport:IDisposable
    {
        private IProcessingObject _processingObject;
        private Dictionary<string, List<ICompilerRecord>> _compilerRecords;

        /// <summary>
        /// Static table shared by every instance, with six entries. Its keys are the status strings
        /// matched against Item1 of the error tuples, and each value pairs the description text
        /// with the image shown for it.
        /// </summary>
        public static Dictionary<string, Tuple<string,Media.Imaging.BitmapImage>> _connectionStatusImages;

        private static IVenueElementKeyFactory _backingKeyFactoryForIoC;

        /// <summary>
        /// Resolved from IoC on first read and then cached in the static field for all instances.
        /// </summary>
        protected static IVenueElementKeyFactory KeyFactory
        {
            get
            {
                if (_backingKeyFactoryForIoC == null)
                {
                    _backingKeyFactoryForIoC = IoC.Get<IVenueElementKeyFactory>();
                }
                return _backingKeyFactoryForIoC;
            }
        }

        private void UpdateCompilerWarningResources()
        {
            
            // Returns early once the table exists, so the images are created only during the first
            // construction.
            if (_connectionStatusImages != null)
                return;

            string _resourceUriBase = "pack://application:,,,/PMShell;component/Resources/";
            _connectionStatusImages = new Dictionary<string,Tuple<string,Media.Imaging.BitmapImage>>();
            
            _connectionStatusImages.Add("PO input unwired",  new Tuple<string,Media.Imaging.BitmapImage>("Input unwired",  new Media.Imaging.BitmapImage(new Uri(string.Format(_resourceUriBase + "Input Not Wired.png"), UriKind.RelativeOrAbsolute))));
            _connectionStatusImages.Add("PO no inputs wired",  new Tuple<string,Media.Imaging.BitmapImage>("No inputs wired",  new Media.Imaging.BitmapImage(new Uri(string.Format(_resourceUriBase + "No Inputs Wired.png"), UriKind.RelativeOrAbsolute))));
            _connectionStatusImages.Add("PO output unwired", new Tuple<string, Media.Imaging.BitmapImage>("Output unwired", new Media.Imaging.BitmapImage(new Uri(string.Format(_resourceUriBase + "Output Not Wired.png"), UriKind.RelativeOrAbsolute))));
            _connectionStatusImages.Add("PO no outputs wired", new Tuple<string, Media.Imaging.BitmapImage>("No outputs wired", new Media.Imaging.BitmapImage(new Uri(string.Format(_resourceUriBase + "No Outputs Wired.png"), UriKind.RelativeOrAbsolute))));
            // The two feedback statuses carry no image, so CreateCompilerRecord copies null into
            // ConnectionStatusImage for them.
            _connectionStatusImages.Add("PO input feedback", new Tuple<string, Media.Imaging.BitmapImage>("Input feedback", null));
            _connectionStatusImages.Add("PO all inputs feedback", new Tuple<string, Media.Imaging.BitmapImage>("All input feedback", null));
        }
        private event FeedbackSelectionChangedEvent _isFeedbackSelectionChanged;
        /// <summary>
        /// The add accessor skips a delegate already in the invocation list, so subscribing the
        /// same handler twice still gives one call per raise. The remove accessor always runs.
        /// </summary>
        public event FeedbackSelectionChangedEvent FeedbackSelectionChanged
        {
            add
            {
                if (_isFeedbackSelectionChanged == null || !_isFeedbackSelectionChanged.GetInvocationList().Contains(value))
                {
                    _isFeedbackSelectionChanged += value;
                }
            }
            remove { _isFeedbackSelectionChanged -= value; }
        }

        public PoCompilerReport(IProcessingObject processingObjectVm, INodeEvents nodeEvents)
        {
            // Throws if either argument is null. nodeEvents is only checked here and is not
            // stored.
            if (nodeEvents == null || processingObjectVm == null)
            {
                throw new ArgumentException("PoCompilerReport constructor");
            }
            _processingObject = processingObjectVm;
            UpdateCompilerWarningResources();
            _compilerRecords = new Dictionary<string, List<ICompilerRecord>>();

            // Creates one empty list per status key, so CompilerRecords always holds all six keys
            // and the indexer in UpdatePoCompilerReport finds every key.
            foreach (var conStatus in _connectionStatusImages.Keys)
            {
                _compilerRecords.Add(conStatus, new List<ICompilerRecord>());
            }
            EventsRegistration(true);
        }

        private void EventsRegistration(bool isRegister)
        {
            if (isRegister)
            {
                if (_processingObject != null)
                    _processingObject.NameChanged += new NameChangedEvent(OnProcessingObjectNameChanged);
            }
            else
            {
                if (_processingObject != null)
                    _processingObject.NameChanged -= new NameChangedEvent(OnProcessingObjectNameChanged);
            }
        }
        /// <summary>
        /// Unsubscribes from name changes and empties each list. The keys stay in the dictionary.
        /// </summary>
        public void Dispose()
        {
            EventsRegistration(false);
            _compilerRecords.Clear();
        }

        public ISoundwebLondonNode Parent
        {
            get
            {
                // Returns null when the node is not of that type.
                return _processingObject.INode as ISoundwebLondonNode;
            }
        }

        public Dictionary<string, List<ICompilerRecord>> CompilerRecords
        {
            get
            {
                return _compilerRecords;
            }
        }

        // Reset records of that processing object
        internal void UpdatePoCompilerReport(List<Tuple<string, int, string, List<Guid>>> errors)
        {
            // In each tuple, Item1 is the status key and Item4 holds the port guids. Item2 and
            // Item3 are not read here.
            var groupRecords = errors.GroupBy(k => k.Item1);

            // Before the lists are cleared, each feedback record is detached from this class's
            // handler, so discarded records stop forwarding selection events.
            foreach (var kvpCompilerStatus in CompilerRecords)
            {
                if (kvpCompilerStatus.Key.Contains("feedback"))
                {
                    foreach (var feedbackComptRecord in kvpCompilerStatus.Value.OfType<IFeedbackCompilerrecord>())
                    {
                        feedbackComptRecord.OnFeedbackSelectionChanged -= OnFeedbackSelectionChanged;
                    }
                }
                kvpCompilerStatus.Value.Clear();
            }

            // For each key, only the group whose key is equal is used, and each tuple in it yields
            // one record. For example, two "PO input unwired" tuples and one "PO input feedback"
            // tuple give two warning records and one feedback record. Tuples whose Item1 is not a
            // key are ignored.
            foreach (var compStatus in CompilerRecords.Keys)
            {
                foreach (var groupRecord in groupRecords)
                {
                    if (groupRecord.Key.Equals(compStatus))
                    {
                        foreach (var errorsGroup in groupRecord)
                        {
                            ICompilerRecord condRec = null;
                            if (groupRecord.Key.Contains("feedback"))
                            {
                                // port keys are in the Item4 (List<Guid>) part of the errorsGroup tuple 
                                var portKeys = errorsGroup.Item4.Select(x => KeyFactory.MakeKeyFromString(x.ToString(), VenueElementKeyType.SoundWebLondonObject));
                                // ToList runs the guid-to-key conversion now, using each guid's
                                // string form. If the record is not an IFeedbackCompilerrecord,
                                // condRec stays null and nothing is added.
                                var feedbackRecord = CreateCompilerRecord(groupRecord.Key, portKeys.ToList()) as IFeedbackCompilerrecord;
                                if (feedbackRecord != null)
                                {
                                    feedbackRecord.OnFeedbackSelectionChanged += OnFeedbackSelectionChanged;
                                    condRec = feedbackRecord;
                                }
                            }
                            else
                            {
                                condRec = CreateCompilerRecord(groupRecord.Key);
                            }
                            if (condRec != null)
                            {
                                CompilerRecords[compStatus].Add(condRec);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes the arguments unchanged to subscribers of FeedbackSelectionChanged, and does
        /// nothing when there are none.
        /// </summary>
        private void OnFeedbackSelectionChanged(bool isSelected, IVenueElementKey poKey, List<IVenueElementKey> feedbackPorts = null)
        {
            if (_isFeedbackSelectionChanged != null)
            {
                _isFeedbackSelectionChanged(isSelected, poKey, feedbackPorts);
            }
        }

        private ICompilerRecord CreateCompilerRecord(string status, List<IVenueElementKey> ports = null)
        {
            // The type is chosen by the same "feedback" substring test used in
            // UpdatePoCompilerReport. A status missing from the table throws at the indexer below.
            // For example, "PO all inputs feedback" gives a FeedbackCompilerRecord with the
            // description "All input feedback" and a null image.
            ICompilerRecord compilerReport = status.Contains("feedback") ? (ICompilerRecord)new FeedbackCompilerRecord(_processingObject, ports) :  (ICompilerRecord)new WarningCompilerRecord(_processingObject);
            compilerReport.ConnectionStatusDescription = _connectionStatusImages[status].Item1;
            compilerReport.ConnectionStatusImage = _connectionStatusImages[status].Item2;
            // SourceName uses the "DisplayName: Name" form, which OnProcessingObjectNameChanged
            // rebuilds later. BluDeviceName is set to the node's "Address: Name".
            compilerReport.SourceName = _processingObject.PoType.DisplayName + ": " + _processingObject.Name;
            compilerReport.BluDeviceName = _processingObject.INode.Address + ": " + _processingObject.INode.Name;
            return compilerReport;
        }

        /// <summary>
        /// The text is stored in BluDeviceName exactly as given, so no address prefix is added
        /// here.
        /// </summary>
        internal void UpdateDeviceName(string newName)
        {
            UpdateCompilerRecordName(newName, true);
        }

        private void OnProcessingObjectNameChanged(string newName)
        {
            // The event's newName is not used. The source name is rebuilt from the object's
            // current values so it keeps the format set in CreateCompilerRecord.
            string name = _processingObject.PoType.DisplayName + ": " + _processingObject.Name;
            UpdateCompilerRecordName(name, false);
        }

        /// <summary>
        /// Changes only the records that exist now. Records created later take their names from the
        /// processing object and node.
        /// </summary>
        private void UpdateCompilerRecordName(string newName, bool isDeviceName)
        {
            foreach (var kvp in _compilerRecords)
            {
                foreach (var warniRecord in kvp.Value)
                {
                    if (isDeviceName)
                        warniRecord.BluDeviceName = newName;
                    else
                        warniRecord.SourceName = newName;
                }
            }
        }
    }
}
