/*
 * Empty marker interface; implementing it only tags a type.
 */
namespace Foundation.Interfaces
{
    public interface ITriggerSVData
    {
    }
}
