namespace Foundation.Interfaces
{
    /// <summary>
    /// One end of a wire, saved as XML.
    /// </summary>
    public interface IConnection : ILinqXml
    {
        /// <summary>
        /// Combined PO key and connector ID.
        /// </summary>
        IVenueElementKey ObjectKey { get; } // must always return the key for LogicObject
        int ConnectorID { get; } // index of my pin in my LO's array of outPins or inPins

        ConnectorDirection Direction { get; } // in or out

        /// <summary>
        /// Only true for files saved without an object key.
        /// </summary>
        bool NeedKeyForLegacySupport { get; }
        void ProvideKeyForLegacySupport(IVenueElementKey key); // DONT USE THIS IS FOR LEGACY SAVED FILE SUPPORT ONLY WHEN OBJECT KEY == NULL
        /// <summary>
        /// An address read from older files, and null when the file had none.
        /// </summary>
        uint? DeprecatedDeserializedAddress { get; }
    }
}
