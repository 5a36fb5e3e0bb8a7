/*
 * PMRoot (0) is its only value, also named by four aliases.
 */
namespace Foundation
{
	public enum PMRootWorkflow
	{
		PMRoot,
		RootPreShow = PMRoot,
		Default = PMRoot,
		PreShow = PMRoot,
		Off = PMRoot,
	}
}
