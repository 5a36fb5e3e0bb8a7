/*
 * Wraps a WPF dispatcher as ISynchronizeInvoke: InvokeRequired is true off the dispatcher's
 * thread, BeginInvoke queues work and returns an Operation that EndInvoke unwraps and blocks on,
 * and Invoke runs work synchronously. SyncAccessor holds one synchronizer in a static property,
 * which reads null before InitializeInstance and after Release.
 */
namespace PMShell
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Windows.Threading;

    /// <summary>
    /// The program's synchronizer: runs delegates on the thread of the dispatcher it was made with
    /// (the user-interface thread).
    /// </summary>
    public class SyncObject : ISynchronizeInvoke
    {
        private readonly Dispatcher _dispatcher;

        public SyncObject(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public bool InvokeRequired
        {
            get { return !_dispatcher.CheckAccess(); }
        }

        /// <summary>
        /// Queued at normal priority, with the arguments in the priority form (which Mono's
        /// dispatcher also implements).
        /// </summary>
        public IAsyncResult BeginInvoke(Delegate method, object[] args)
        {
            // Null or empty args use the overload without arguments; otherwise the first argument
            // goes separately and the rest as an array, so args {a, b, c} become a and {b, c}.
            return new Operation(args == null || args.Length == 0
                ? _dispatcher.BeginInvoke(DispatcherPriority.Normal, method)
                : _dispatcher.BeginInvoke(DispatcherPriority.Normal, method, args[0], args.Skip(1).ToArray()));
        }

        public object EndInvoke(IAsyncResult result)
        {
            // Only accepts results from this BeginInvoke; any other IAsyncResult fails the cast.
            // Wait blocks the caller until the dispatcher has run or aborted the operation.
            var operation = ((Operation)result).DispatcherOperation;
            operation.Wait();
            return operation.Result;
        }

        public object Invoke(Delegate method, object[] args)
        {
            // On the dispatcher's own thread the delegate runs directly, with args passed as
            // given; elsewhere the call blocks until the dispatcher has run it.
            return InvokeRequired ? _dispatcher.Invoke(method, args ?? new object[0]) : method.DynamicInvoke(args);
        }

        private class Operation : IAsyncResult
        {
            public Operation(DispatcherOperation operation)
            {
                DispatcherOperation = operation;
            }

            public DispatcherOperation DispatcherOperation { get; private set; }

            public bool IsCompleted
            {
                // An aborted operation counts as completed, so a poller does not wait forever on
                // work that will never run.
                get { return DispatcherOperation.Status == DispatcherOperationStatus.Completed || DispatcherOperation.Status == DispatcherOperationStatus.Aborted; }
            }

            public WaitHandle AsyncWaitHandle
            {
                get { return ((IAsyncResult)DispatcherOperation.Task).AsyncWaitHandle; }
            }

            public object AsyncState
            {
                get { return null; }
            }

            public bool CompletedSynchronously
            {
                get { return false; }
            }
        }
    }

    /// <summary>
    /// Holds the program's synchronizer from the composition root's start until it is destroyed.
    /// </summary>
    public static class SyncAccessor
    {
        public static ISynchronizeInvoke Instance { get; private set; }

        public static void InitializeInstance(ISynchronizeInvoke synchronizer)
        {
            Instance = synchronizer;
        }

        public static void Release()
        {
            Instance = null;
        }
    }
}
