namespace Foundation
{
	/// <summary>
	/// Soundweb State Variable Class IDs
	/// </summary>
	public enum LexiconSVClassID : ushort
	{
		/// <summary>
        /// 8-bit unsigned integer
        /// </summary>
        UBYTE = 0,
        /// <summary>
        /// 32 bit float
        /// </summary>
        FLOAT32 = 1,
        /// <summary>
        /// 16 bit unsigned integer
        /// </summary>
        UWORD = 2,
        /// <summary>
        /// function boolean
        /// </summary>
        ONOFF = 3,
        /// <summary>
        /// delay time
        /// </summary>
        DBXDELAY = 4,
        /// <summary>
        /// gain and loss
        /// </summary>
        LINEARGAIN = 5,
        /// <summary>
        /// 32 byte string
        /// </summary>
        STRING = 6,
        /// <summary>
        /// Lexicon eq frequency
        /// </summary> 
        DBXPEQFREQUENCY = 7,
        /// <summary>
        /// Lexicon eq gain
        /// </summary>
        DBXLINEARGAIN = 8,
        /// <summary>
        /// Lexicon eq Q
        /// </summary>
        DBXFILTERQ = 9,
        /// <summary>
        /// Lexicon eq slope
        /// </summary> 
        DBXFILTERSLOPE = 10,
        /// <summary>
        /// autoEQ straight/bell/notch control
        /// </summary>
        DBXAUTOEQPEQTYPE = 11,
        /// <summary>
        /// Carries no summary; the value 12 sits between DBXAUTOEQPEQTYPE and LOCATE, so keep the
        /// order.
        /// </summary>
        DBXPMC16LIMITERTHRESHOLDMETERCONTROLLAW = 12,
        /// <summary>
        /// locate with a flashing button state
        /// </summary>
        LOCATE = 13
	}
}
