/*
 * Startup dependency that queries, deletes or deselects the combinable group selected in the
 * explorer.
 */
namespace Foundation.Interfaces
{
	public interface IRoomCombineExplorerMediator : IStartupDependency
	{
		bool IsCombinableGroupSelectedInExplorer { get; }
		bool TryDeleteSelectedCombinableGroup();
		void DeselectSelectedCombinableGroup();
	}
}
