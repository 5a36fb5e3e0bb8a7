using System;
using System.Collections.Generic;

namespace Foundation
{
    public enum CompileError
    {
        Unknown,
        IncorrectVersion,
        DSPPercentageExceeded,
        AudioNetworkPercentageExceeded,
        AVBPercentageExceeded,
        ResultsXmlParseFailed,
        ConfigXmlParseFailed,
    }

    /// <summary>
    /// What a compile of an audio device reported: its errors, the warnings per object (text,
    /// hardware address, message, affected objects) and the resources it uses.
    /// </summary>
    public class CompileResultEventArgs : EventArgs
    {
        public CompileResultEventArgs()
        {
            CompilerErrors = new List<CompileError>();
            ParseWarnings = new List<Tuple<string, int, string, List<Guid>>>();
            dspResources = new List<List<Tuple<string, int, int>>>();
        }

        public List<CompileError> CompilerErrors { get; set; }

        public List<Tuple<string, int, string, List<Guid>>> ParseWarnings { get; set; }

        /// <summary>
        /// Worst-case usage text as the compiler gave it.
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// DRAM used and available.
        /// </summary>
        public Tuple<int, int> DRAM { get; set; }

        public int DelayCompensationPrimitives { get; set; }

        /// <summary>
        /// Output latency value and its unit.
        /// </summary>
        public Tuple<double, string> Latency { get; set; }

        /// <summary>
        /// Per DSP: resource name, used and available.
        /// </summary>
        public List<List<Tuple<string, int, int>>> dspResources { get; set; }
    }
}
