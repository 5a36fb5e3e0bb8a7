using System.Collections.Generic;
using System.Windows.Media;
using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Contains the information, the device information (summary),
    /// and device parameters necessary to create the generic speakers
    /// </summary>
    public interface IGenericSpeaker : ILinqXml
    {
        /// <summary>
        /// Name of the user-defined speaker.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Each band has its own preset data for each amplifier model.
        /// </summary>
        List<IGenericSpeakerBand> Bands { get; }
        Uri ImagePath { get; }
        ImageSource ImageSource { get; set; }
        int ProductQuantity { get; set; }
        /// <summary>
        /// Upper limit that ProductQuantity is expected to stay within.
        /// </summary>
        int MaxQuantity { get; }
    }
}
