using System.Windows;

namespace Foundation.Interfaces
{
	/// <summary>
	/// Describes a type with a relative location.
	/// </summary>
	public interface IRelativeLocation
	{
		Point RelativeLocation { get; }
	}
}
