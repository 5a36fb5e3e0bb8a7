using System.Windows;
using ControlsDesigner.Utilities;
using ControlsDesigner.Model;
using ControlsDesigner.DataCache;
using Cobra3DLXml;

namespace Foundation.Interfaces
{
    public interface ISvFieldTypeFinder
    {
        /// <summary>
        /// Decides which field type a state variable's value is handled as.
        /// </summary>
        SvFieldType GetSvFieldType(IDeviceStateVariable stateVariable);
    }
}
