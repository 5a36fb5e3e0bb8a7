using System.Windows;
using Foundation.Constructs.PersistableAdvanced;
using Foundation.Interfaces.Constructs;
using ControlsDesigner.Utilities;
using ControlsDesigner.Model;
using ControlsDesigner.DataCache;
using Cobra3DLXml;
using Foundation.Constructs;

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
