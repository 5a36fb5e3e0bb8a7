/*
 * Delegate signatures for bandpass selection changes and speaker template change notifications.
 */
namespace PMComponents
{
    public delegate void BandpassSelectionChangedEvent(int circuit, int bandpass, bool selected, bool muted);

    public delegate void SpeakerTemplateChanged();
}
