/*
 * Display info for a measurement: group and name, the last operation done, a WPF colour with a
 * read-only System.Drawing colour, line thickness, inversion and offset, plus a Clone that returns
 * IMeasurementInfo.
 */
using System.Drawing;
using System.Windows.Media;

namespace Foundation.Interfaces
{
    public interface IMeasurementInfo
    {
        string GroupName { get; set; }
        string Name { get; set; }
        LastOperation LastOperationDone { get; set; }
        System.Windows.Media.Color Color { get; set; }
        System.Drawing.Color DrawableColor { get; }
        int GraphLineThickness { get; set; }
        /// <summary>
        /// IsInverted is a bool?, so it can hold null as well as true and false.
        /// </summary>
        bool? IsInverted { get; set; }
        float Offset { get; set; }

        IMeasurementInfo Clone();
    }
}
