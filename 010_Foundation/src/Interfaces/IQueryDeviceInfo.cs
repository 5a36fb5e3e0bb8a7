/*
 * Answers, for a class name and version string, whether venue data and venue data V3 are
 * implemented.
 */
namespace Foundation.Interfaces
{
	public interface IQueryDeviceInfo
	{
      bool ImplementsVenueData(string className, string currentVersion);
      bool ImplementsVenueDataV3(string className, string currentVersion);
	}
}
