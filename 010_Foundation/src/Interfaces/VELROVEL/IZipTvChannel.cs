namespace Foundation.Interfaces.VELROVEL
{
    /// <summary>
    /// Defines the <see cref="IZipTvChannel" />
    /// </summary>
    public interface IZipTvChannel
    {
        #region Properties
        /// <summary>
        /// Gets or sets the tv_channel_id
        /// </summary>
        long tv_channel_id { get; set; }

        /// <summary>
        /// Gets or sets the channel
        /// </summary>
        long? channel { get; set; }

        /// <summary>
        /// Gets or sets the type
        /// </summary>
        string type { get; set; }

        /// <summary>
        /// Gets or sets the call_letters
        /// </summary>
        string call_letters { get; set; }

        /// <summary>
        /// Gets or sets the latitude
        /// </summary>
        double? latitude { get; set; }

        /// <summary>
        /// Gets or sets the longitude
        /// </summary>
        double? longitude { get; set; }

        /// <summary>
        /// Gets or sets the country_fk
        /// </summary>
        long? country_fk { get; set; }
        #endregion Properties
    }
}
