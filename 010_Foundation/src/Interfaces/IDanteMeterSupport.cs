/*
 * Declares a Dante meter's visibility, its percentage value, and an update that takes a compiling
 * flag.
 */
namespace Foundation.Interfaces
{
    public interface IDanteMeterSupport
    {
        bool IsDanteMeterVisible { get; }
        double DantePercentageValue { get; }
        void UpdateDanteMeter(bool isCompiling);
    }
}
