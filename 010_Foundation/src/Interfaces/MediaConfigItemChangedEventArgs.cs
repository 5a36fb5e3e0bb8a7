using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Which field of a media item changed.
    /// </summary>
    public class MediaConfigItemChangedEventArgs : EventArgs
    {
        public MediaConfigItemChangedEventArgs(MediaConfigItemChangeType changeType)
        {
            ChangeType = changeType;
        }

        public MediaConfigItemChangeType ChangeType { get; private set; }
    }
}
