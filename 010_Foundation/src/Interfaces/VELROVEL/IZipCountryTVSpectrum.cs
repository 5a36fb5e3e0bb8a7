namespace Foundation.Interfaces.VELROVEL
{
    /// <summary>
    /// Defines the <see cref="IZipCountryTVSpectrum" />
    /// </summary>
    public interface IZipCountryTVSpectrum
    {
        #region Properties
        /// <summary>
        /// Gets or sets the country_tv_spectrum_id
        /// </summary>
        long country_tv_spectrum_id { get; set; }

        /// <summary>
        /// Gets or sets the first_tv_channel
        /// </summary>
        long? first_tv_channel { get; set; }

        /// <summary>
        /// Gets or sets the last_tv_channel
        /// </summary>
        long? last_tv_channel { get; set; }

        /// <summary>
        /// Gets or sets the bandwidth
        /// </summary>
        double? bandwidth { get; set; }

        /// <summary>
        /// Gets or sets the tv_spectrum_start_freq
        /// </summary>
        double? tv_spectrum_start_freq { get; set; }
        #endregion Properties
    }
}
