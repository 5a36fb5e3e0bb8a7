using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using Foundation.Interfaces;

namespace Venue.Models
{
    /// <summary>
    /// Keeps a device's state in a snapshot file for undo, and rebuilds the device from it.
    /// </summary>
    public class NodeStateHelper
    {
        private readonly IProductFactory _productFactory;

        public NodeStateHelper(INodeAggregator nodeManager, IProductFactory productFactory)
        {
            _productFactory = productFactory;
        }

        /// <summary>
        /// Writes the device's XML to a new file in the temporary folder, named from the prefix;
        /// returns the file's path, which is the state.
        /// </summary>
        public static string CreateStateFromNode(IVenueDevice device, string prefix)
        {
            var path = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N") + ".xml");
            using (var w = new XmlTextWriter(path, Encoding.UTF8))
            {
                w.WriteStartDocument();
                ((IStreamXml)device).ToXml(w);
                w.WriteEndDocument();
            }
            return path;
        }

        /// <summary>
        /// Makes the device of the given class again from a snapshot file, at the given node ID.
        /// </summary>
        public IVenueDevice CreateNodeFromState(string state, Assembly brandDll, Type nodeSubclass, ushort nodeID)
        {
            using (var stream = File.OpenRead(state))
            {
                return _productFactory.CreateProduct(brandDll, nodeSubclass, nodeID, stream);
            }
        }
    }
}
