using System.Collections.Generic;

namespace Foundation.Interfaces
{
	/// <summary>
	/// Used by the room combine navigation bar to show groups
	/// </summary>
	public interface IRoomCombineNavigationViewModel :
		IHandleClickOnBlankArea
	{
		/// <summary>
		/// Index of the group selected in the navigation bar.
		/// </summary>
		int SelectedGroupIndex { get; set; }
		bool CanShowRoomCombineInNavigationBar { get; }

		bool CanShowRunVenueModeButtons { get; }

		int SelectedActiveIndex { get; }

		bool CanShowActiveGroupSelection { get; }

		bool IsRoomInSelectedCombinableGroup(IVenueElementKey roomKey);

		IVenueElementKey SelectedCombinableGroupKey { get; }

		/// <summary>
		/// Combinable groups that have room combine processing objects.
		/// </summary>
		List<ICombinableGroup> CombinableGroupsWithPOs { get; }
	}
}
