using System;
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Represent a Producer/Mamufacture.
    /// </summary>
    public interface IAKGPresetCountry
    {
        /// <summary>
        /// Active group of a country. 
        /// </summary>
        IAKGPresetGroup ActiveGroup { get; set; }
        /// <summary>
        /// Groups of this country; ActiveGroup is expected to be one of them.
        /// </summary>
        List<IAKGPresetGroup> Groups { get; }
        /// <summary>
        /// Unique country number.
        /// </summary>
        int Index { get; }
        /// <summary>
        /// Name of a country/producer.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Frequency blocks of a country, used for USER preset.
        /// Could show unaccessable by device frequencies in other countries.
        /// </summary>
        List<IAKGFrequencyLimitBlocks> FLimits { get; set; }
        /// <summary>
        /// Both overloads add a group under a byte id and country id; the second also gives it a
        /// name.
        /// </summary>
        void AddGroup(byte id, byte countryID, IAKGPresetFreqSet freqSet);
        void AddGroup(string name, byte id, byte countryID, IAKGPresetFreqSet freqSet);
        /// <summary>
        /// Set default group of country.
        /// </summary>
        /// <param name="id">Group id</param>
        /// <returns></returns>
        bool SetActiveGroup(byte id);
        /// <summary>
        /// Set default group of country.
        /// </summary>
        /// <param name="name">Group name</param>
        /// <returns></returns>
        bool SetActiveGroup(string name);
        /// <summary>
        /// Fills the list passed in with this country's presets for the given name instead of
        /// returning a new list.
        /// </summary>
        void FillSortedPresetList(List<IAKGPresetInfo> sortedPresetList, string name);
        /// <summary>
        /// Used only for USER preset
        /// </summary>
        byte UserPresetsEnabled { get; set; }
        /// <summary>
        /// Used only for USER preset
        /// </summary>
        byte MaxNumOfFreq { get; set; }
    }
}
