/*
 * Memberless interface; an implementing class owes it no code at all.
 */
namespace Foundation.Interfaces
{
    public interface IDoPresetXMLReadWrites
    {
    }
}
