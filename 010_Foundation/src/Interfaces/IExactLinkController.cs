namespace Foundation.Interfaces
{
	/// <summary>
	/// Link controller whose link is exact (every linked value follows the others exactly).
	/// </summary>
	public interface IExactLinkController : ILinkController
	{
	}
}
