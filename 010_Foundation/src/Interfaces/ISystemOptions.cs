/*
 * Cloneable, XML-streamable system options that hold event log messaging options and can be copied
 * from other options or from preferences.
 */
using System;
using Utilities;

namespace Foundation.Interfaces
{
    public interface ISystemOptions : ICloneable, IStreamXml
    {
        IEventLogMessagingSystemOptions EventLogMessagingSystemOptions{ get; }

        void CopyFrom(ISystemOptions systemOptions);
        void CopyFrom(IPreferences prefs);
    }

}
