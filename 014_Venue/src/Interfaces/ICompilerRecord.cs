using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Foundation.Interfaces;

namespace Venue.ViewModels
{
    /// <summary>
    /// A row of the compile report.
    /// </summary>
    public interface ICompilerRecord
    {
        IVenueElementKey ParentKey { get; }
        bool IsSelected { get; set; }
        BitmapSource ConnectionStatusImage { get; set; }
        string ConnectionStatusDescription { get; set; }
        string BluDeviceName { get; set; }
        string SourceName { get; set; }
        string Configuration { get; set; }
    }

    /// <summary>
    /// A compile report row for a feedback loop; selecting it reports the loop's ports.
    /// </summary>
    public interface IFeedbackCompilerrecord : ICompilerRecord
    {
        event FeedbackSelectionChangedEvent OnFeedbackSelectionChanged;
    }

    public delegate void FeedbackSelectionChangedEvent(bool isSelected, IVenueElementKey poKey, List<IVenueElementKey> feedbackPorts);

    /// <summary>
    /// Raised when the compile errors of the device with this id change.
    /// </summary>
    public delegate void OnDeviceCompilerErrorsChanged(Guid deviceId);
}
