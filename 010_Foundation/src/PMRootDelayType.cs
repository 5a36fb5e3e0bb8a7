namespace Foundation
{
	public enum PMRootDelayType
	{
		/// <summary>
		/// Single root value.
		/// </summary>
		PMRoot,
		NetUpload,
		AllOff,
		NoDelayType,
	}
}
