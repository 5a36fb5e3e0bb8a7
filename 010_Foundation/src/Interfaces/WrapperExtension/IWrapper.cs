using Utilities;

namespace Foundation.Interfaces.WrapperExtension
{
	/// <summary>
	/// Defines the <see cref="IWrapper" />
	/// </summary>
	public interface IWrapper
	{
		#region Properties
		/// <summary>
		/// Gets the WrappedObject
		/// </summary>
		object WrappedObject { get; }
		#endregion Properties
	}
}
