/*
 * A disposable dependency with a default state that handles mode-changed messages and exposes
 * diagnostic text.
 */
using System;
using Foundation.Interfaces.Events.Messages.Base;

namespace Foundation.Interfaces
{
    public interface ISpeakerTuningMediator : IHaveDefaultState, IDependency, IDisposable, IHandleModeChanged<IModeChangedMessage>
    {
        string DiagnosticText { get; set; }
        bool HasOldTuningData { get; }
    }
}
