/*
 * Takes a speaker count and product info, and exposes the selected speaker container.
 */
namespace Foundation.Interfaces
{
    public interface IAddContainerViewModel
    {
        void SetSpeakers(int speakerCount, IProductInfo info);
        SpeakerContainers SelectedContainer { get; set; }
    }
}
