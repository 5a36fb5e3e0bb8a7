/*
 * Message naming the sender and the GUI function whose access changed.
 */
using Foundation;

namespace Foundation.Interfaces
{
    public interface IGuiFunctionAccessChangedMessage
    {
        object Sender { get; }
        GuiFunctionIndexes GuiFunction { get; }
    }
}
