/*
 * No methods or properties are declared, so implementing it needs nothing.
 */
namespace Foundation.Interfaces
{
    public interface IDynamicMeterPO
    {
    }
}
