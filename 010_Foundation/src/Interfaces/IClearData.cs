/*
 * Clears all data; restoreDefaults defaults to true unless the caller passes false.
 */
namespace Foundation.Interfaces
{
    public interface IClearData
    {
        void ClearAllData(bool restoreDefaults = true);
    }
}
