namespace Foundation
{
	public enum PMRootModeFunctions
	{
		/// <summary>
		/// Single root value.
		/// </summary>
		PMRoot,
		OfflineDesign,
		Multiselected,
		ModeFunctionsOff,
	}
}
