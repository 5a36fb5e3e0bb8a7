namespace Foundation
{
	/// <summary>
	/// Lexicon product function class IDs.
	/// </summary>
	public enum LexiconPOClassID : ushort
	{
		/// <summary>
        /// designates a blulink input
        /// </summary>
        BLULINKINPUT = 1830,
        /// <summary>
        /// Same as above, but designates an AUX input (does not count towards matrix input chanell maximum)
        /// </summary>
        BLULINKAUXINPUT = 1829,
        /// <summary>
        /// designates a blulink output
        /// </summary>
        BLULINKOUTPUT = 1828,
        /// <summary>
        /// PO used to designate a pre-eq input meter
        /// </summary>
        INPUT_METER = 1802,
        /// <summary>
        /// PO used to designate an input trim 
        /// </summary>
        INPUT_GAIN = 1817,
        /// <summary>
        /// PO used to designate an input EQ
        /// </summary>
        INPUT_PEQ = 1801,
        /// <summary>
        /// Input Mixer
        /// </summary>
        INPUT_MIXER = 1818,
        /// <summary>
        /// designates an auto balance control
        /// </summary>
        AUTO_BALANCE = 1805,
        /// <summary>
        /// designates a reverb processing object
        /// </summary>
        REVERB = 1807,
        /// <summary>
        /// designates the aux mixer object (for mixing effect processors with each other and main L/R signal)
        /// </summary>
        AUXMIXERS = 1808,
        /// <summary>
        /// designates an output EQ
        /// </summary>
        OUTPUT_PEQ = 1809,
        /// <summary>
        /// designates an output delay
        /// </summary>
        DELAY = 1810,
        /// <summary>
        /// designates a limiter
        /// </summary>
        LIMITER = 1811,
        /// <summary>
        /// designates an output gain control
        /// </summary>
        OUTPUT_GAIN = 1812,
        /// <summary>
        /// designates a post-limiter output meter
        /// </summary>
        OUTPUT_METER = 1813,
        /// <summary>
        /// the preset manager PO
        /// </summary>
        PRESETS = 1831,
        /// <summary>
        /// the device preset manager PO
        /// </summary>
        DEVICE_PRESET_MANAGER = 1832,
		/// <summary>
        /// The WireTagTransmitter Class.
        /// </summary>
        WIRETAGTRANSMITTER = 5500,
        /// <summary>
        /// The WireTagReceiver Class.
        /// </summary>
        WIRETAGRECEIVER = 5501,
        /// <summary>
        /// Designates AutoEQ
        /// </summary>
        AutoEQ = 1815
	}
}
