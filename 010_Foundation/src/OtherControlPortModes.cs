using System.ComponentModel;

namespace Foundation
{
    /// <summary>
    /// enum of all the possible single port modes for a control port on a node
    ///  these are "local" modes -- not shared accross all nodes
    /// </summary>
    public enum OtherControlPortModes
    {
        /// <summary>
        /// Description holds the label shown to the user.
        /// </summary>
        [Description("Device Preset")]
        DevicePreset
    }
}
