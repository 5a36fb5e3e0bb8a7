namespace Foundation.Interfaces
{
    public interface ISVFunctionFactory
    {
        /// <summary>
        /// A function that recalls the venue preset with this number, shown under this name.
        /// </summary>
        ISVFunction MakeRecallVenuePresetFunction(string name, ushort venuePresetNumber);
    }
}
