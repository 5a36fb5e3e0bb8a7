/*
 * Stores view models for groups of logic indicators, keyed by wire-surface screen key. It also
 * lets a single indicator ask to be notified once the group for its key is registered.
 */
namespace Foundation.Interfaces
{
    public interface ILogicIndicatorGroupStore
    {
        void StoreGroup(IWireSurfaceScreenKey key, IGroupOfLogicIndicatorsViewModel viewModel);
        IGroupOfLogicIndicatorsViewModel GetGroup(IWireSurfaceScreenKey key);
        void RemoveGroup(IWireSurfaceScreenKey key);

        bool IsMyGroupRegistered(IWireSurfaceScreenKey surfaceKey);
        void NotifyMeWhenMyGroupIsRegistered(IWireSurfaceScreenKey surfaceKey, ISingleLogicIndicatorViewModel singleIndicator);
    }
}
