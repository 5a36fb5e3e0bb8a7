/*
 * Selects or deselects a compiler item; Select is the default.
 */
namespace Foundation.Enumerations
{
    public enum CompilerSelectionType
    {
        Select,
        Deselect,
    }
}
