using Foundation.Enumerations;
using System.Collections.Generic;

namespace Foundation.Interfaces
{   
    /// <summary>
    /// Exact and InBand mean a usable match; NotEnoughPresets is kept apart from NoMatch.
    /// </summary>
    public enum enumMatch
    {
        Exact,
        InBand,
        NoMatch,
        NotEnoughPresets
    }

    /// <summary>
    /// DupFreq marks a duplicated frequency; Syncronized marks the synchronised state.
    /// </summary>
    public enum ConflictStatus
    {
        DupFreq,
        Syncronized
    }

    /// <summary>
    /// Detailed information about a frequency in a group.
    /// </summary>
    public interface IAKGPresetChannel
    {
        /// <summary>
        /// Frequency value in MHz.
        /// </summary>
        double Freq { get; }
        /// <summary>
        /// Frequency id in a group.
        /// For example, if you have A2 frequency, then 2 is the channel id.
        /// </summary>
        int ID { get; }
        /// <summary>
        /// Name of the frequency in a group.
        /// </summary>
        string Name { get; }
    }

    /// <summary>
    /// Preset state of a single device: country, then group, then channel, inside the device band.
    /// </summary>
    public interface IAKGRFPresets
    {
        /// <summary>
        /// All available countries that use that band variant(Example GB4)
        /// </summary>
        List<IAKGPresetCountry> Countries { get; }
        /// <summary>
        /// Currently active country.
        /// </summary>
        IAKGPresetCountry ActiveCountry { get; set; }
        /// <summary>
        /// Indicates that you can change frequency or not.
        /// Unless you selected preset group or custom frequency you can't change frequency on device.
        /// </summary>
        bool IsActive { get; set; }
        /// <summary>
        /// Device band variant.
        /// </summary>
        string BandVariant { get; set; }
        /// <summary>
        /// Device frequency band.
        /// </summary>
        IAKGFrequencyBand Band { get; set; }
        /// <summary>
        /// Volume of a device on a bus.
        /// </summary>
        enumDeviceFamilyType DeviceFamily { get; }
        /// <summary>
        /// Call it to set new country.
        /// Change frequnecy with most general settings.
        /// </summary>
        /// <param name="country">A new country preset.</param>
        /// <returns>False if new country if the same as old one or there is no countries in the selected band.</returns>
        bool SetActiveCountry(IAKGPresetCountry country);
        /// <summary>
        /// Call it to set new group.
        /// Change frequency to default value in new group.
        /// </summary>
        /// <param name="group">A new group.</param>
        /// <returns>False if the new group if the same as old one.</returns>
        bool SetActiveGroup(IAKGPresetGroup group);
        /// <summary>
        /// Call it to set new frequency in a group.
        /// </summary>
        /// <param name="channle">A new frequency.</param>
        /// <returns>False if the new frequency is the same as old one or there is no channel.</returns>
        bool SetActiveChannel(IAKGPresetChannel channle);
        /// <summary>
        /// Call it to set new frequency in a group.
        /// </summary>
        /// <param name="channelID">An id of a new frequency.</param>
        /// <returns>False if the new frequency is the same as old one or there is no channel.</returns>
        bool SetActiveChannel(int channelID);
        /// <summary>
        /// Call it to set new group.
        /// </summary>
        /// <param name="groupID">An id of a new group.</param>
        /// <returns>False if the new group is the same as old one or there is in the selected country.</returns>
        bool SetActiveGroup(int groupID);
        /// <summary>
        /// Called to change type of presets available for the device by setting property values such as RFPowerEnable.
        /// </summary>
        void SetFreqMode();
    }
}
