using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Utilities.ImportExport
{
    /// <summary>
    /// Rewrites the keys of imported venue elements in their XML.
    /// </summary>
    public static class VenueSearchReplace
    {
        /// <summary>
        /// A copy of the XML in which every old device group key (container GUID) of the map is
        /// replaced by its new one.
        /// </summary>
        public static MemoryStream ReplaceDeviceGroupGuids(MemoryStream xml, Dictionary<string, string> oldToNewKeys)
        {
            var text = new StringBuilder(Encoding.UTF8.GetString(xml.ToArray()));
            foreach (var pair in oldToNewKeys)
            {
                text.Replace(pair.Key, pair.Value);
            }
            return new MemoryStream(Encoding.UTF8.GetBytes(text.ToString()));
        }
    }
}
