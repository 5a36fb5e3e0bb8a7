namespace Foundation.Interfaces
{
    public interface IHavePresetsXMLWriters
    {
        /// <summary>
        /// Writes the venue's presets into the venue file and reads them back.
        /// </summary>
        IPresetVenueXMLReadWrite VenueXMLWriter { get; }
    }
}
