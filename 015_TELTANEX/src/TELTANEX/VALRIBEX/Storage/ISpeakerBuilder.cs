using System.Collections.Generic;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// What a generic speaker is built from: its name, its bands and its picture.
    /// </summary>
    public interface ISpeakerBuilder
    {
        string SpeakerName { get; }
        IList<IGenericSpeakerBand> SpeakerBands { get; }
        string ImagePath { get; }
    }
}
