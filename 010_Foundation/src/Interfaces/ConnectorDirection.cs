/*
 * Out is 0, In 1 and Source 2; an unset value reads Out.
 */
namespace Foundation.Interfaces
{
    public enum ConnectorDirection
    {
        Out,
        In,
        Source,
    }
}
