using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Tells which input or output of a wirable object went in to or out of red highlighting.
    /// </summary>
    public class RedHighlightChangedEventArgs : EventArgs
    {
        public RedHighlightChangedEventArgs(bool isInput, int index, bool newValue)
        {
            IsInput = isInput;
            Index = index;
            NewValue = newValue;
        }

        public bool IsInput { get; private set; }
        public int Index { get; private set; }
        public bool NewValue { get; private set; }
    }
}
