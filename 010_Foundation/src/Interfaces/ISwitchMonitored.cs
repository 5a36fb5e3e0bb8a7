/*
 * Declares ISwitchMonitoredHandler, a delegate type with no parameters and no return value.
 */
namespace Foundation.Interfaces
{
    public delegate void ISwitchMonitoredHandler();
}
