/*
 * One band of a generic speaker, serializable as LINQ XML. It carries a name, a bandpass type,
 * preset data dictionaries, a lookup by amplifier model and a validity flag.
 */
using System.Collections.Generic;

namespace Foundation.Interfaces
{
    public interface IGenericSpeakerBand : ILinqXml
    {
        Dictionary<string, ISpeakerPresetData> PresetFiles { get; }
        string Name { get; }
        BandpassChannelTypes Type { get; }
        Dictionary<string, ISpeakerPresetData> PresetDataDictionary { get; }
        ISpeakerPresetData SpeakerPresetData(string ampModel);
        bool HasValidPresetData { get; }
    }
}
