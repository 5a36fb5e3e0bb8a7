namespace Foundation.Interfaces
{
	/// <summary>
	/// Link controller whose link is soft (linked values keep their offsets).
	/// </summary>
	public interface ISoftLinkController : ILinkController
	{
	}
}
