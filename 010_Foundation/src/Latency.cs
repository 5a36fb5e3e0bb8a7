namespace Foundation
{
    using System.ComponentModel;

    /// <summary>
    /// Enum to represent the Lexicon Transcend latency.
    /// </summary>
    public enum Latency
    {
        /// <summary>
        /// A 5.33 ms latency.
        /// </summary>
        [Description("5 1/3 ms")]
        FiveAndOneThird = 5,

        /// <summary>
        /// A 2.67 ms latency.
        /// </summary>
        [Description("2 2/3 ms")]
        TwoAndTwoThirds = 2,

        /// <summary>
        /// A 1.33 ms latency.
        /// </summary>
        [Description("1 1/3 ms")]
        OneAndOneThird = 1
    }
}
