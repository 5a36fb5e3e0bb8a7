namespace Foundation.Interfaces
{
    /// <summary>
    /// Model used to show USER Preset of frequencies on the device preset combobox.
    /// </summary>
    public interface  IAKGPresetInfo
    {
        /// <summary>
        /// One USER preset entry: country and group it comes from, plus the channel id and
        /// frequency.
        /// </summary>
        int ChannelID { get; set; }
        string CountryName { get; set; }
        byte GroupID { get; set; }
        double Frequency { get; set; }
    }
}
