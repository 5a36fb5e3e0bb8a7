namespace Foundation
{
	public enum PMRootWorkflow
	{
		/// <summary>
		/// Single root value.
		/// </summary>
		PMRoot,
		RootPreShow,
		Default,
		PreShow,
		Off,
	}
}
