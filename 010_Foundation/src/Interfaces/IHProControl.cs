/*
 * Control-like threading surface: callers check InvokeRequired and the handle or disposal state,
 * then marshal a delegate with Invoke or, asynchronously, with BeginInvoke.
 */
using System;
using System.Windows.Controls;

namespace Foundation.Interfaces
{
    public interface IHProControl
    {
        bool InvokeRequired { get; }
        bool Disposing { get; }
        bool IsDisposed { get; }
        bool IsHandleCreated { get; }

        Object Invoke(Delegate method, params object[] args);
        IAsyncResult BeginInvoke(Delegate method, params object[] args);
    }
}
