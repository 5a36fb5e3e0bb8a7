using NetworkSynchronization;

namespace Foundation.Interfaces
{
	/// <summary>
	/// Provides a way to get information about how a reliability manager request proceeds.
	/// </summary>
	public interface IRequestResult
	{
		/// <summary>
		/// Device address the request was sent to.
		/// </summary>
		ushort Address { get; }
		ThreadedActionResult LastResult { get; }
	}
}
