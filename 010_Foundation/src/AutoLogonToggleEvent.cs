/*
 * An immutable message with a sender, a row index and an on/off flag, all fixed at construction.
 */
namespace Foundation
{
    public class AutoLogonToggleEvent
    {
        #region Public Properties

        public bool Enabled { get; private set; }
        public int RowIndex { get; private set; }
        public object Sender { get; private set; }

        #endregion
        #region Public Constructor

        public AutoLogonToggleEvent(object sender, bool accessIsAllowed, int rowIndex)
        {
            Sender = sender;
            // Enabled is taken from the accessIsAllowed argument.
            Enabled = accessIsAllowed;
            RowIndex = rowIndex;
        }

        #endregion
    }
}
