namespace Foundation
{
	/// <summary>
	/// Lexicon product function class IDs.
	/// </summary>
	public enum LexiconNodeClassID : ushort
	{
		/// <summary>
        /// Transcend.
        /// </summary>
        Transcend = 1200,
        TranscendDualWideband = Transcend,
	}
}
