/*
 * Declares a wirable, cloneable object that raises SignalNamesChanged when its signal names
 * change.
 */
using System;

using Utilities;

using Foundation;


namespace Foundation.Interfaces
{
    public interface ILexiconObject : IWirableObject, ICloneable
    {
        event SignalNamesChangedEvent SignalNamesChanged;
    }
}
