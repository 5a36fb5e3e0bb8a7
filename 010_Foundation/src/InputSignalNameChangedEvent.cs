/*
 * Delegate with no arguments and no return value, for input signal name changes.
 */
namespace Foundation
{
    public delegate void InputSignalNameChangedEvent();
}
