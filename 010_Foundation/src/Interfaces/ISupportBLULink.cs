/*
 * Exposes an IBLULink instance through a get-only property.
 */
namespace Foundation.Interfaces
{
    public interface ISupportBLULink
    {
        IBLULink BluLinkInstance { get; }
    }
}
