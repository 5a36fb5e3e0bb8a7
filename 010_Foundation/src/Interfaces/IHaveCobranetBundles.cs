namespace Foundation.Interfaces
{
    /// <summary>
    /// Models that implement this interface are in charge of making their own CobranetBundles
    /// and adding them to the AllObjects collection when it is time.
    /// </summary>
    public interface IHaveCobranetBundles : ISoundwebLondonNode
    {
        /// <summary>
        /// The implementer builds its own Cobranet objects and adds them to AllObjects when called.
        /// </summary>
        void CreateAndAddCobranetObjects();

        OnOff CM1Meters { get; set; }
        Latency Latency { get; set; }
    }
}
