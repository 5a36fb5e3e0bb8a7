namespace Foundation.Interfaces
{
    /// <summary>
    /// This interface is used by classes that create and remove wires and wire-segments,
    /// fire events when this occurs.
    /// </summary>
    public interface IWiringChangeBroadcaster
    {
        /**************************************************************************/
        /* Events                                                                 */
        /**************************************************************************/

        /// <summary>
        /// A wire was created.
        /// </summary>
        event WireCreationEvent WireCreated;

        /// <summary>
        /// A wire will be removed.
        /// </summary>
        event WireRemovingEvent WireRemoving;
    }
}
