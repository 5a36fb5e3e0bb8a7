/*
 * Defines rows for the compiler-results list. The base record holds display text and image
 * properties that raise PropertyChanged. Its IsSelected setter calls a virtual hook only when the
 * value actually changes. The warning record pushes that selection onto its processing object, and
 * the feedback record instead raises an event with the object key and feedback port keys. The
 * error record ignores selection and starts with an empty source name.
 */
using Foundation.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using Foundation.Enumerations;

namespace Venue.ViewModels
{
    public class CompilerRecord : ICompilerRecord, INotifyPropertyChanged
    {
        /// <summary>
        /// Every record starts with this label until Configuration is set.
        /// </summary>
        private string _configuration = "Default Configuration";
        private BitmapSource _connectionStatusImage;
        private string _connectionStatusDescription;
        private string _bluDeviceName;
        private string _sourceName;
        private bool _isSelected;
        private readonly ISoundwebLondonNode _parentNode;

        public CompilerRecord(ISoundwebLondonNode parentNode)
        {
            _parentNode = parentNode;
        }

        protected virtual void OnSelectionChanged(bool isSelected)
        {
        }

        /// <summary>
        /// Reads through the parent node given at construction; it holds no key of its own.
        /// </summary>
        public IVenueElementKey ParentKey
        {
            get { return _parentNode.Key; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Setting the same value again is ignored, so the hook never fires twice for one
                // state. No PropertyChanged is raised for IsSelected.
                if (value == _isSelected) return;
                _isSelected = value;
                OnSelectionChanged(_isSelected);

            }
        }

        public BitmapSource ConnectionStatusImage
        {
            get { return _connectionStatusImage; }
            set
            {
                _connectionStatusImage = value;
                // The notification uses the property name, so a binding to
                // ConnectionStatusImage is told about the change.
                OnPropertyChanged("ConnectionStatusImage");
            }
        }

        public string ConnectionStatusDescription
        {
            get { return _connectionStatusDescription; }
            set
            {
                _connectionStatusDescription = value;
                OnPropertyChanged("ConnectionStatusDescription");
            }
        }

        public string BluDeviceName
        {
            get { return _bluDeviceName; }
            set
            {
                _bluDeviceName = value;
                OnPropertyChanged("BluDeviceName");
            }
        }
        public string SourceName
        {
            get { return _sourceName; }
            set
            {
                _sourceName = value;
                OnPropertyChanged("SourceName");
            }
        }

        public string Configuration
        {
            get { return _configuration; }
            set
            {
                _configuration = value;
                OnPropertyChanged("Configuration");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Checks the handler for null first, since raising an event with no subscribers would
        /// throw.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public class WarningCompilerRecord : CompilerRecord
    {
        protected IProcessingObject _processingObject;
        public WarningCompilerRecord(IProcessingObject processingObject)
            : base(processingObject.INode as ISoundwebLondonNode)
        {
            if (processingObject == null)
            {
                throw new ArgumentException("CompilerRecord constructor");

            }

            _processingObject = processingObject;
        }

        public IProcessingObject ProcessingObject
        {
            get { return _processingObject; }
        }

        /// <summary>
        /// Maps true to Select and false to Deselect on the processing object, so selecting a
        /// warning row marks its object.
        /// </summary>
        protected override void OnSelectionChanged(bool isSelected)
        {
            ProcessingObject.CompilerSelection = isSelected ? CompilerSelectionType.Select : CompilerSelectionType.Deselect;
        }
    }

    public class FeedbackCompilerRecord : WarningCompilerRecord, IFeedbackCompilerrecord
    {
        /// <summary>
        /// Custom accessors forward to the private event, which lets OnSelectionChanged test and
        /// raise it here.
        /// </summary>
        public event FeedbackSelectionChangedEvent OnFeedbackSelectionChanged
        {
            add { _isFeedbackSelectionChanged += value; }
            remove { _isFeedbackSelectionChanged -= value; }
        }
        private event FeedbackSelectionChangedEvent _isFeedbackSelectionChanged;
        private readonly List<IVenueElementKey> _feedbackPorts = new List<IVenueElementKey>();

        public FeedbackCompilerRecord(IProcessingObject processingObject, List<IVenueElementKey> feedbackPorts)
            : base(processingObject)
        {
            // Keeps the caller's list reference rather than a copy, replacing the empty list made
            // by the field initializer.
            _feedbackPorts = feedbackPorts; 
        }


        /// <summary>
        /// Replaces the warning behaviour rather than extending it, so feedback rows do not set
        /// CompilerSelection. Listeners get the selection state, this object's key and the port
        /// keys.
        /// </summary>
        protected override void OnSelectionChanged(bool isSelected)
        {
            if (_isFeedbackSelectionChanged != null)
            {
                _isFeedbackSelectionChanged(isSelected, ProcessingObject.Key, _feedbackPorts);
            }
        }
    }

    public class ErrorCompilerRecord : CompilerRecord
    {
        public ErrorCompilerRecord(ISoundwebLondonNode parentNode)
            : base(parentNode)
        {
            SourceName = string.Empty;
        }

        /// <summary>
        /// Error rows have no processing object to mark, so selection changes nothing.
        /// </summary>
        protected override void OnSelectionChanged(bool isSelected)
        {
        }
    }
}
