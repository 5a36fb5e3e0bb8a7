namespace Foundation.Interfaces.VELROVEL
{
    /// <summary>
    /// Defines the <see cref="IZipState" />
    /// </summary>
    public interface IZipState
    {
        #region Properties
        /// <summary>
        /// Gets or sets the state_id
        /// </summary>
        long state_id { get; set; }

        /// <summary>
        /// Gets or sets the name
        /// </summary>
        string name { get; set; }

        /// <summary>
        /// Gets or sets the country_fk
        /// </summary>
        long? country_fk { get; set; }
        #endregion Properties
    }
}
