namespace Foundation.Interfaces
{
    /// <summary>
    /// Represent a group of frequencies for a country.
    /// Most of the countries has just one group called A.
    /// Some countries has more then one group for EMEA preset, check ExperTool for more info.
    /// </summary>
    public interface IAKGPresetGroup
    {
        /// <summary>
        /// Active frequency in a group.
        /// </summary>
        IAKGPresetChannel ActiveChannel { get; set; }
        /// <summary>
        /// Country id. See IAKGPresetCountry.Index for more info.
        /// </summary>
        int CountryID { get; }
        /// <summary>
        /// Group id.
        /// </summary>
        byte ID { get; }
        /// <summary>
        /// Group name.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Set of frequencies of a group.
        /// </summary>
        IAKGPresetFreqSet FreqSet { get; set; }
    }
}
