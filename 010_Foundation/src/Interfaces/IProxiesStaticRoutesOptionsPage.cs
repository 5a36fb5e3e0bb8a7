namespace Foundation.Interfaces
{
	/// <summary>
	/// Represents the Proxies/Static Routes page in the Links Options dialog window.
	/// </summary>
	public interface IProxiesStaticRoutesOptionsPage : IOptionsPage
	{
		/// <summary>
		/// Checks if all the proxies' IP fields are valid.
		/// </summary>
		/// <returns>True if all the proxies' IP fields are valid; otherwise false.</returns>
		bool ValidatePage();
	}
}
