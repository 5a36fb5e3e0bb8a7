using System.Collections.Generic;
using System.Windows.Media;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// One device position of a rack being built: its product, amplifier model, image and the
    /// bandpass type chosen for each of its channels.
    /// </summary>
    public interface IRackBuilderSlot
    {
        string ProductName { get; }
        string AmplifierModel { get; }
        ImageSource DeviceImage { get; }
        IList<BandpassSelector> Bandpasses { get; }
    }
}
