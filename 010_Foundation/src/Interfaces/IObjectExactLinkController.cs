namespace Foundation.Interfaces
{
	/// <summary>
	/// Link controller whose link is exact, over whole objects rather than single state variables.
	/// </summary>
	public interface IObjectExactLinkController : ILinkController
	{
	}
}
