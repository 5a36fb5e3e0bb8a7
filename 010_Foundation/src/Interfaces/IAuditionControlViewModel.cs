/*
 * Media control view model that holds the selected media item and plays a given item.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IAuditionControlViewModel : IHaveMediaControls, IDisposable
    {
        IMediaConfigItem SelectedMediaItem { get; set; }

        void PlayMedia(IMediaConfigItem mediaItem);
    }
}
