using System;

namespace TELTANEX.VALRIBEX.Storage.Interfaces
{
    /// <summary>
    /// The state of an AVB stream as its device reports it.
    /// </summary>
    public interface IAvbStreamState : IDisposable
    {
    }
}
