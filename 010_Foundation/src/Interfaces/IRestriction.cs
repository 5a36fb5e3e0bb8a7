/*
 * Rule with a Guid identity that states whether moving from FromMode to ToMode is allowed.
 */
using System;

namespace Foundation.Interfaces
{
	public interface IRestriction
	{
		Guid RestrictionID { get; }
		Enum FromMode { get; }
		Enum ToMode { get; }
		bool IsTransitionAllowed { get; }
	}
}
