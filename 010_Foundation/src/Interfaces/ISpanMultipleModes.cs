/*
 * A Caliburn.Micro screen that records its last active mode and reclaims a mode when activated.
 */
using System;
using Caliburn.Micro;

namespace Foundation.Interfaces
{
    public interface ISpanMultipleModes: IScreen, INotifyPropertyChangedEx
    {
        void RecordMyLastActiveMode(Enum mode);
        void ReclaimModeOnActivate();
    }
}
