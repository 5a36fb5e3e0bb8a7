using Foundation;
using TELTANEX.VALRIBEX.Storage;
using static TELTANEX.VALRIBEX.Storage.LACDataHelper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PMComponents
{
    /// <summary>
    /// This class provides ILACFilter to LACFilter functions
    /// </summary>
    static class FilterExtensions
    {
        /// <summary>
        /// Keys are the short codes and values are the full display names. Keys and values are
        /// compared case-sensitively, so a code must match exactly, e.g. "PEQ" maps to "Parametric
        /// EQ" but "peq" does not.
        /// </summary>
        private static readonly Dictionary<string, string> FilterLookup = new Dictionary<string, string> {
            {"PEQ", "Parametric EQ"},
            {"LPSh2", "LP Shelf EQ"},
            {"HPSh2", "HP Shelf EQ"},
            {"LPSh1", "LP Shelf 6dB/oct"},
            {"HPSh1", "HP Shelf 6dB/oct"},
            {"LPBw6", "LP Butterworth 6dB/oct"},
            {"HPBw6", "HP Butterworth 6dB/oct"},
            {"LPEQ", "LP EQ"},
            {"HPEQ", "HP EQ"},
            {"AP1", "All Pass 1"},
            {"AP2", "All Pass 2"}
        };
        /// <summary>
        /// Filled once by the static constructor as the exact inverse of FilterLookup, so the two
        /// tables always hold the same pairs.
        /// </summary>
        private static readonly Dictionary<string, string> ReverseFilterLookup;

        /// <summary>
        /// Static constructor to build the reverse filter lookup.
        /// </summary>
        static FilterExtensions()
        {
            ReverseFilterLookup = new Dictionary<string, string>();
            // Dictionary.Add throws on a duplicate key, so every display name in FilterLookup must
            // be unique. A repeated name fails the static constructor, and every later use of this
            // class then throws TypeInitializationException.
            foreach (var  itm in FilterLookup)
                ReverseFilterLookup.Add(itm.Value, itm.Key);            
        }

        /// <summary>
        /// Converts the short name for a desired filter into its full name
        /// </summary>
        /// <param name="filterShortName"></param>
        /// <returns></returns>
        public static string AbbreviationToFilterString(string filterShortName)
        {
            // The assert does not stop an unknown code. The indexer below still throws
            // KeyNotFoundException, and a null code throws ArgumentNullException.
            TelnetLog.Assert(FilterLookup.ContainsKey(filterShortName), "The filter name from LAC does not match a valid LACFilter type");
            return FilterLookup[filterShortName];
        }

        /// <summary>
        /// Converts the full name of a desired filter into its short name
        /// </summary>
        /// <param name="filterName"></param>
        /// <returns></returns>
        public static string FilterStringToAbbreviation(string filterName)
        {
            // An unknown or null display name still throws from the indexer after this assert.
            TelnetLog.Assert(ReverseFilterLookup.ContainsKey(filterName), "Conversion from the parameter int value to a valid Filter type failed");
            return ReverseFilterLookup[filterName];
        }

        /// <summary>
        /// Function to convert from LACFilterData to a LACFilter
        /// </summary>
        /// <param name="storageFilter"></param>
        /// <returns></returns>
        public static LACFilter ToLACFilter(this TELTANEX.VALRIBEX.Storage.LACDataHelper.LACFilterData storageFilter)
        {
            return new LACFilter
            {
                Enable = storageFilter.Enable,
                Freq = storageFilter.Freq,
                Gain = storageFilter.Gain,
                Q = storageFilter.Q,
                Slope = storageFilter.Slope,
                Type = FilterStringToAbbreviation(storageFilter.Type)
            };
        }

        /// <summary>
        /// Function to convert from a LACFilter to a LACFilterData
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static LACFilterData ToStorageFilter(this LACFilter filter)
        {
            var data = new LACFilterData
            {
                Enable = filter.Enable,
                Freq = filter.Freq,
                Gain = filter.Gain,
                Q = filter.Q,
                Slope = filter.Slope
            };
            // A null Type leaves data.Type unset rather than going through the lookup. The reverse
            // conversion in ToLACFilter has no such guard, so a null or unmatched stored Type
            // throws there.
            if (filter.Type != null)
                data.Type = AbbreviationToFilterString(filter.Type);
            return data;
        }

    }

    /// <summary>
    /// Crossover Mode extension class provides methods to map between the ParamA and JBLLAC representations of crossover modes.
    /// </summary>
    public static class CrossoverExtension
    {
        private struct ModePairs
        {
            public JBLLAC.CrossoverModes JBLMode;
            public Crossover PXOMode;
        }

        /// <summary>
        /// Rows are searched in order, and on a duplicate key the first match wins, so the order of
        /// this array matters.
        /// </summary>
        private static readonly ModePairs[] ModePairsList = {
            new ModePairs(){JBLMode = JBLLAC.CrossoverModes.Bu12, PXOMode =  Crossover.Bu12},
            new ModePairs(){JBLMode = JBLLAC.CrossoverModes.Bu18, PXOMode =  Crossover.Bu18},
            new ModePairs(){JBLMode = JBLLAC.CrossoverModes.Bu6_Mirror, PXOMode =  Crossover.Bu6_Mirror},
            new ModePairs(){JBLMode = JBLLAC.CrossoverModes.Bw12, PXOMode =  Crossover.Bw12},
            new ModePairs(){JBLMode = JBLLAC.CrossoverModes.Bw18, PXOMode =  Crossover.Bw18},
            new ModePairs(){JBLMode = JBLLAC.CrossoverModes.Bw24, PXOMode =  Crossover.Bw24},
            new ModePairs(){JBLMode = JBLLAC.CrossoverModes.Lr12, PXOMode =  Crossover.Lr12},
            new ModePairs(){JBLMode = JBLLAC.CrossoverModes.Last, PXOMode =  Crossover.CLast},
            new ModePairs(){JBLMode = JBLLAC.CrossoverModes.Bw6, PXOMode =  Crossover.Bw6_1},
            new ModePairs(){JBLMode = JBLLAC.CrossoverModes.Lr24, PXOMode =  Crossover.Lr24},
            new ModePairs(){JBLMode = JBLLAC.CrossoverModes.None, PXOMode =  Crossover.CNone},
            new ModePairs(){JBLMode = JBLLAC.CrossoverModes.Unknown, PXOMode =  Crossover.CUnknown},
            new ModePairs(){JBLMode = JBLLAC.CrossoverModes.Bw24_Mirror, PXOMode =  Crossover.Bw24_Mirror},
            new ModePairs(){JBLMode = JBLLAC.CrossoverModes.Bw12_Mirror, PXOMode =  Crossover.Bw12_Mirror},
            new ModePairs(){JBLMode = JBLLAC.CrossoverModes.Lr24_Mirror, PXOMode =  Crossover.Lr24_Mirror},
            new ModePairs(){JBLMode = JBLLAC.CrossoverModes.Lr12_Mirror, PXOMode =  Crossover.Lr12_Mirror},
            new ModePairs(){JBLMode = JBLLAC.CrossoverModes.Bw18_Mirror, PXOMode =  Crossover.Bw18_Mirror},
            new ModePairs(){JBLMode = JBLLAC.CrossoverModes.Bw6, PXOMode =  Crossover.Bw6_2},
            new ModePairs(){JBLMode = JBLLAC.CrossoverModes.Ln36_Mirror, PXOMode =  Crossover.Ln36_Mirror}
        };

        /// <summary>
        /// Converts a ParamA crossover mode to a JBLLAC crossover mode.
        /// </summary>
        /// <param name="crossover"></param>
        /// <returns></returns>
        public static JBLLAC.CrossoverModes ToJBLCrossover(this Crossover crossover)
        {
            // Every Crossover value here has its own row, so the lookup is one-to-one in this
            // direction. A value added to Crossover without a row makes First throw
            // InvalidOperationException.
            var toReturn = ModePairsList.First(o => (o.PXOMode == crossover));
            return toReturn.JBLMode;
        }

        /// <summary>
        /// Converts a JBLLAC crossover mode to a ParamA crossover mode.
        /// </summary>
        /// <param name="crossover"></param>
        /// <returns></returns>
        public static Crossover ToParserCrossover(this JBLLAC.CrossoverModes crossover)
        {
            // Two rows map Bw6 (to Bw6_1 and to Bw6_2), so Bw6 always comes back as Bw6_1, the
            // earlier row. Moving either row changes the result. First throws
            // InvalidOperationException for a mode with no row.
            var toReturn = ModePairsList.First(o => (o.JBLMode == crossover));
            return toReturn.PXOMode;
        }



    }
}
