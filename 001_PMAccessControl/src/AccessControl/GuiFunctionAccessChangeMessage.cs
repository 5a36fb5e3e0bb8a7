using Foundation.Interfaces;

namespace AccessControl
{
    /// <summary>
    /// Raised by a session user when one of its GUI function permissions changes.
    /// </summary>
    public class GuiFunctionAccessChangeMessage : IGuiFunctionAccessChangedMessage
    {
        public GuiFunctionAccessChangeMessage(GuiFunctionIndexes guiFunction, object sender)
        {
            GuiFunction = guiFunction;
            Sender = sender;
        }

        public object Sender { get; private set; }

        public GuiFunctionIndexes GuiFunction { get; private set; }
    }
}
