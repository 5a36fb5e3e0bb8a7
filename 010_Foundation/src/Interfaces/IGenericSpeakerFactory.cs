namespace Foundation.Interfaces
{
    /// <summary>
    /// Generic Speaker Factory handles constructing
    /// all generic speakers
    /// </summary>
    public interface IGenericSpeakerFactory
    {
        /// <summary>
        /// Constructs a generic speaker based on internal data
        /// </summary>
        IGenericSpeaker CreateGenericSpeaker();
    }
}
