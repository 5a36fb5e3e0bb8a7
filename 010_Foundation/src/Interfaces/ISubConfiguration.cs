using System.Collections.Generic;
using System.Xml.Linq;
using Utilities;

namespace Foundation.Interfaces
{
    /// <summary>
    /// This was ISubConfigurationView - is the object on the main design surface. Each object on the surface is a View of the underlying data.
    /// The main view
    /// </summary>
    public interface ISubConfiguration : ISoundwebLondonObject, ITransmitterObject, IReceiverObject, IPassThroughObject
    {
        /// <summary>
        /// Keys of the objects connected to the sub-configuration's inputs and outputs.
        /// </summary>
        List<IVenueElementKey> InputObjects { get; }
        List<IVenueElementKey> OutputObjects { get; }
        /// <summary>
        /// Passes a signal out through the given output number to the enclosing sub-configuration.
        /// </summary>
        void SendSignalToParentSubConfig(int outputNumber, XElement elem);

        /// <summary>
        /// Key of the surface that shows this sub-configuration's contents.
        /// </summary>
        IWireSurfaceScreenKey SurfaceScreenKey { get; set; }
        event RunOrderChangedEvent OnRunOrderChanged;
        /// <summary>
        /// Raises OnRunOrderChanged with the new run order.
        /// </summary>
        void NotifyOfRunOrderChanged(int newRunOrder);

        /// <summary>
        /// Gets the objects connected to "this" source object while searching recursively through the SubConfigs
        /// </summary>
        /// <param name="getInputs">true to get input objects, false to work</param>
        List<IWirableObject> FindAllConnectedObjects(IWirableObject source, bool getInputs);

        /// <summary>
        /// Assigns names to the input and output connectors.
        /// </summary>
        void SetConnectorNames();

        /// <summary>
        /// Returns a collection containing the connected child objects of the Subconfiguration. 
        /// This differs from base class implementation because it needs to check OUTSIDE the bounds of the subconfiguration
        /// to allow for non-contiguous connections
        /// </summary>
        List<IWirableObject> FindChildren();
    }
}
