/*
 * Builds third-party controller strings from conversion settings and makes disco strings for an
 * address.
 */
namespace Foundation.Interfaces
{
    public interface IHiQnetStringFactory
    {
        IThirdPartyControllerString CreateHiQnetStringFromSV(ConversionSettings settings,
            IHiQnetStringPreferences prefs = null);

        string MakeDisco(ConversionSettings settings, ushort destinationAddress);
    }
}
