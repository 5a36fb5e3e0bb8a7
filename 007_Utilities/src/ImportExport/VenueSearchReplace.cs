using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Utilities.ImportExport
{
    /// <summary>
    /// Text replacement in a venue file's XML before it is read.
    /// </summary>
    public static class VenueSearchReplace
    {
        /// <summary>
        /// The model XML with every container (device group) key of the map replaced by the new key
        /// it maps to, as a new stream.
        /// </summary>
        public static MemoryStream ReplaceDeviceGroupGuids(MemoryStream modelXml, Dictionary<string, string> keys)
        {
            modelXml.Seek(0, SeekOrigin.Begin);
            var builder = new StringBuilder(new StreamReader(modelXml, Encoding.UTF8).ReadToEnd());
            foreach (var key in keys)
            {
                builder.Replace(key.Key, key.Value);
            }
            return new MemoryStream(Encoding.UTF8.GetBytes(builder.ToString()));
        }
    }
}
