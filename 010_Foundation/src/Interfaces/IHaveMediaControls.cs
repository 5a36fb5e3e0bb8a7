/*
 * Media transport controls for play, pause, resume and stop, with the current MediaState exposed.
 */
using Foundation;

namespace Foundation.Interfaces
{
    public interface IHaveMediaControls
    {
        MediaState CurrentMediaState { get; }
        void Play();
        void Pause();
        void Resume();
        void Stop();
    }
}
