/*
 * PMRoot (0) is the only value; three aliases also name it.
 */
namespace Foundation
{
	public enum PMRootModeFunctions
	{
		PMRoot,
		OfflineDesign = PMRoot,
		Multiselected = PMRoot,
		ModeFunctionsOff = PMRoot,
	}
}
