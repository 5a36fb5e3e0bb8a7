using System;
using System.ComponentModel;
using System.Xml.Linq;
using Foundation;

namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
    /// <summary>
    /// An AVB talker (transmit) stream: its id with type, name, mode, the text shown for its talker and
    /// listeners, and its saved form.
    /// </summary>
    public interface IAVBTalkerStream : INotifyPropertyChanged, IDisposable
    {
        string StreamIDWithType { get; }
        string StreamName { get; }
        AvbStreamMode StreamMode { get; }
        string Tx { get; }
        string Rx { get; }
        XElement ToXml();
        void FromXml(XElement element);
    }
}
