using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// BandpassTypesTests
    /// </summary>
    public static class BandpassTypesTests
    {
        /// <summary>
        /// Compares two (enum) bandpass types to see if they can be associated?
        /// </summary>
        /// <param name="speakerBandpass">
        /// The speakerBandpass Type.
        /// </param>
        /// <param name="rackBandpass">
        /// The rackBandpass Type.
        /// </param>
        /// <returns>
        /// True if they can be associated, false otherwise.
        /// </returns>
        public static bool IsCompatible(this BandpassChannelTypes speakerBandpass, BandpassChannelTypes rackBandpass)
        {
            // A MakeupFilterMa12 rack band pairs with any speaker band. Otherwise the types must
            // match, or the speaker band is FrloSubAll and the rack band is one of subwoofer bands
            // 6 to 8.
            return
                rackBandpass == BandpassChannelTypes.MakeupFilterMa12 ||
                rackBandpass == speakerBandpass ||
                
                // If speaker has FRLOSUBALL BP we can wire to any SubWoofer BP presents in Model(BP6, BP7, BP8 and BP13)
                speakerBandpass == BandpassChannelTypes.FrloSubAll && (rackBandpass == BandpassChannelTypes.SubWooferBp6 || 
                rackBandpass == BandpassChannelTypes.SubWooferBp7 || rackBandpass == BandpassChannelTypes.SubWooferBp8);
        }



        /// <summary>
        /// Compares two (string) bandpass types to see if they can be associated?
        /// </summary>
        /// <param name="speakerBandpass">
        /// The speakerBandpass name.
        /// </param>
        /// <param name="rackBandpass">
        /// The rackBandpass name.
        /// </param>
        /// <returns>
        /// True if they can be associated, false otherwise.
        /// </returns>
        public static bool IsCompatible(string speakerBandpass, string rackBandpass)
        {
            return rackBandpass == speakerBandpass ||
                // If speaker has SUB BP we can wire to any SubWoofer BP presents in Model(BP6, BP7, BP8 and BP13)
                speakerBandpass == "SUB" && (rackBandpass == "S1" || rackBandpass == "S2" || rackBandpass == "S1S2");
        }

        /// <summary>
        /// Determines whether the bandpass type is a subwoofer type.
        /// </summary>
        /// <param name="bp">The bp.</param>
        /// <returns>True if the bandpass is a subwoofer type, false otherwise.</returns>
        public static bool IsSub(this BandpassChannelTypes bp)
        {
            return bp == BandpassChannelTypes.SubWooferBp6 || bp == BandpassChannelTypes.SubWooferBp7 ||
                bp == BandpassChannelTypes.SubWooferBp8 || bp == BandpassChannelTypes.FrloSubAll;
        }

    }
}
