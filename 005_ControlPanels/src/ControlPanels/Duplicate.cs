using System.ComponentModel;
using Foundation;
using Foundation.Attributes;

namespace ControlPanels
{
    /// <summary>
    /// This is used to specify how the duplicate action is performed.
    /// </summary>
    public enum Duplicate
    {
        /// <summary>
        /// duplicate the control as is.
        /// </summary>
        [Description("Duplicate")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Duplicate_Duplicate.png")]
        Duplicate = 0,
        /// <summary>
        /// dulicate the control old/new command translation matching.
        /// </summary>
        [Description("Duplicate Special")]
        [Icon("AudioArchitect", "Resources/SmallIcons/Duplicate_DuplicateSpecial.png")]
        DuplicateSpecial = 1
    }
}
