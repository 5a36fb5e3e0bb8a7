/*
 * Cut, copy and paste commands that take no arguments.
 */
namespace Foundation.Interfaces
{
    public interface IClipboardCommands
    {
        void Cut();
        void Copy();
        void Paste();
    }
}
