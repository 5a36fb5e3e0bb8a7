using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// A circuit of a speaker array: the bandpasses of one speaker model.
    /// </summary>
    public interface ISpeakerCircuit : ICircuit
    {
        SpeakerModel SpeakerModel { get; set; }
        HouseOrientation AmplifierSide { get; set; }
        IBandpass GetUnassociatedBandpass(BandpassChannelTypes type);
        bool HasUnassociatedType(BandpassChannelTypes type);
    }
}
