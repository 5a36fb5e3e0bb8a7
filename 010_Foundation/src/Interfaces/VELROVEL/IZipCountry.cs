namespace Foundation.Interfaces.VELROVEL
{
    /// <summary>
    /// Defines the <see cref="IZipCountry" />
    /// </summary>
    public interface IZipCountry
    {
        #region Properties
        /// <summary>
        /// Gets or sets the country_id
        /// </summary>
        long country_id { get; set; }

        /// <summary>
        /// Gets or sets the country_code
        /// </summary>
        string country_code { get; set; }

        /// <summary>
        /// Gets or sets the name
        /// </summary>
        string name { get; set; }

        /// <summary>
        /// Gets or sets the language_code
        /// </summary>
        string language_code { get; set; }

        /// <summary>
        /// Gets or sets the language
        /// </summary>
        string language { get; set; }

        /// <summary>
        /// Gets or sets the continent
        /// </summary>
        string continent { get; set; }

        /// <summary>
        /// Gets or sets the country_tv_spectrum_fk
        /// </summary>
        int? country_tv_spectrum_fk { get; set; }
        #endregion Properties
    }
}
