namespace Foundation.Interfaces
{
    // ReSharper disable InconsistentNaming
    /// <summary>
    /// Other than IDeviceStateVariable, this interface specifies methods that must be implemented in CrownBase SVs.
    /// </summary>
    public interface ICrownBaseSV : IDeviceStateVariable, IStreamXml
    {
        /// <summary>
        /// Not read by the shown code, and kept only to match the parameter database.
        /// </summary>
        bool DeveloperOnly { get; } // isn't actually used but was created to be inclusive of the full range of ParameterDatabase... properties.
    }
}
