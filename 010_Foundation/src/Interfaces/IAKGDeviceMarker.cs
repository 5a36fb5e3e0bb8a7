/*
 * Contract for a marker placed on a frequency view, holding box and line rectangles, a frequency,
 * selection and conflict flags, and the linked device with its RF presets. Besides device entries
 * it carries frequency name, type and range fields, and IsDevice separates the two.
 */
using System.Drawing;


namespace Foundation.Interfaces
{
    public interface IAKGDeviceMarker
    {
        bool IsSelected { get; set; }
        bool IsInConflictWithOtherDevice { get; set; }
        IAKGDevice Device { get; set; }
        Rectangle Box { get; set; }
        double Freq { get; set; }
        Rectangle Line { get; set; }
        IAKGRFPresets RFPreset { get; }
        string FFreqName { get; set; }
        ExpertRange FExpertRange { get; set; }
        string FFreqType { get; set; }
        bool IsDevice { get; }
        int ExperttID { get; set; }
        string Name { get; }
        string FormattedFrequencyValue { get; }
        enumDeviceType DeviceType { get; }
    }
}
