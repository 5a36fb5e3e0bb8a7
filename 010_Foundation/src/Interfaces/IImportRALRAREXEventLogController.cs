using System;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Polls one device for its event log between Start and Stop.
    /// </summary>
    public interface IImportRALRAREXEventLogController : IDisposable
    {
        void Start();
        void Stop();
    }
}
