/*
 * Declares no named members; its one uncast value is 0.
 */
namespace Foundation.Interfaces
{
    public enum ControlPortType
    {

    }
}
