using System;
using Foundation.Interfaces;

namespace ControlPanels
{
    /// <summary>
    /// Factory that a device assembly exposes for files of other formats that it can convert onto its nodes.
    /// </summary>
    public interface IAbstractNodeFactory
    {
        /// <summary>
        /// "label|*pattern" pairs of the file kinds that can be converted onto a node of the given type.
        /// </summary>
        string[] GetConvertibleFileExtensionDescriptions(Type nodeType);

        /// <summary>
        /// Converts the file's contents onto the node.
        /// </summary>
        void ConvertXml(string xmlContents, INode node);
    }
}
