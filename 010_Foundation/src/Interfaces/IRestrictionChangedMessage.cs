/*
 * Message that names, as an Enum, the mode whose restriction changed.
 */
using System;

namespace Foundation.Interfaces
{
	public interface IRestrictionChangedMessage
	{
		Enum AffectedMode { get; }
	}
}
