namespace TELTANEX.VALRIBEX.Components
{
	/// <summary>
	/// Marks a panel designer whose panel holds panel presets.
	/// </summary>
	public interface IHavePanelPresets
	{
	}
}
