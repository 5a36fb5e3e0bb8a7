namespace Foundation.Interfaces.VELROVEL
{
    /// <summary>
    /// Defines the <see cref="IZipCode" />
    /// </summary>
    public interface IZipCode
    {
        #region Properties
        /// <summary>
        /// Gets or sets the zipcode_id
        /// </summary>
        long zipcode_id { get; set; }

        /// <summary>
        /// Gets or sets the city_name
        /// </summary>
        string city_name { get; set; }

        /// <summary>
        /// Gets or sets the zip
        /// </summary>
        string zip { get; set; }

        /// <summary>
        /// Gets or sets the latitude
        /// </summary>
        double? latitude { get; set; }

        /// <summary>
        /// Gets or sets the longitude
        /// </summary>
        double? longitude { get; set; }

        /// <summary>
        /// Gets or sets the state_fk
        /// </summary>
        long? state_fk { get; set; }

        /// <summary>
        /// Gets or sets the country_fk
        /// </summary>
        long? country_fk { get; set; }
        #endregion Properties
    }
}
