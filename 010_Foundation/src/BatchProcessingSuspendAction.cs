/*
 * Collects work to run once a batch-processing suspension ends. AddMethod puts delegates on a
 * concurrent queue and starts a background thread. That thread moves them into a list that keeps
 * each method once, and it polls every 50 ms while idle. First records objects that want to be
 * told when the batch finishes. FinalDispose notifies those objects, tells the worker to stop once
 * the queue is drained, waits for it, and then runs each collected method once, in the order it
 * was first added. The instance set, method list, queue and thread are static, so all instances
 * share one batch.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Foundation
{
    [Serializable]
    public class BatchProcessingSuspendAction : SuspendAction
    {
        /// <summary>
        /// Delegates are compared with delegate equality, so the same method on the same target
        /// counts as one entry.
        /// </summary>
        public delegate void BatchProcessingMethod();
        /// <summary>
        /// Objects registered through First; created lazily and set back to null by FinalDispose,
        /// so each batch starts with an empty set.
        /// </summary>
        private static HashSet<Object> _instances = null;
        /// <summary>
        /// Distinct methods collected by the worker, in the order first seen; FinalDispose reads
        /// and clears it only after joining the worker.
        /// </summary>
        private static List<BatchProcessingMethod> _methods = new List<BatchProcessingMethod>();
        /// <summary>
        /// Filled by AddMethod from any thread and drained by ManageQueue.
        /// </summary>
        private static ConcurrentQueue<BatchProcessingMethod> _pendingMethods = new ConcurrentQueue<BatchProcessingMethod>();
        /// <summary>
        /// Null means no worker is running, and AddMethod starts a new one in that case.
        /// </summary>
        private static Thread _methodThread = null;
        /// <summary>
        /// Makes ManageQueue exit once the queue is empty; reset to false whenever a new worker
        /// starts.
        /// </summary>
        private static bool _manageQueueAbort = false;
        private SuspendActionType _localType;
       


        /// <summary>
        /// The base is always registered as BATCH_PROCESSING; the requested type is kept so Dispose
        /// decrements exactly the counters incremented here.
        /// </summary>
        public BatchProcessingSuspendAction(SuspendActionType type) :
            base(SuspendActionType.BATCH_PROCESSING)
        {
            _localType = type;
            foreach (int index in Indexes(_localType)) _actionIndex[index]++;
        }

        public override void Dispose()
        {
            // Undo the constructor's increments before base disposal runs.
            foreach (int index in Indexes(_localType)) _actionIndex[index]--;
            base.Dispose();
        }

        public override void FinalDispose()
        {
            _manageQueueAbort = true;
            // Tell every instance that asked to be notified that the batch is complete.
            // Do this before anything else, in case any of these need to add to the batch.
            // If we did this last, then instances waiting for batch's completion would not
            // know it wasn't done if a new batch was queued up by these instances.
            if (_instances != null)
            {
                foreach (var item in _instances.OfType<IWantNotificationWhenBatchProcessingFinishes>())
                    item.BatchProcessComplete();
                _instances.Clear();
                _instances = null;
            }
            _manageQueueAbort = true;
            if (_methodThread != null)
            {
                // Join returns only after ManageQueue has drained the queue and exited, so
                // _methods then holds every method added before the abort flag was set.
                _methodThread.Join();
                _methodThread = null;
                // Copy and clear before invoking, so a method that calls AddMethod starts a new
                // worker and list instead of changing the list being run. Example: adds of A, A,
                // B, A leave [A, B], which run as A then B.
                var methods = _methods.ToList();
                _methods.Clear();
                foreach (var item in methods)
                {
                    item();
                }
            }  
         }

        public static bool IsSuspended()
        {
            return SuspendAction.ActionIsSuspended(SuspendActionType.BATCH_PROCESSING);
        }

        /// <summary>
        /// True only when both the batch-processing type and the given type are suspended.
        /// </summary>
        private static bool ActionIsSuspended(SuspendActionType type)
        {
            return SuspendAction.ActionIsSuspended(SuspendActionType.BATCH_PROCESSING) &&
                   SuspendAction.ActionIsSuspended(type);
        }

        /// <summary>
        /// Returns true only the first time an object is seen in the current batch; repeat calls
        /// with the same object return false until FinalDispose clears the set.
        /// </summary>
        public static bool First(Object instance)
        {
            if(_instances == null) _instances = new HashSet<Object>();
            if (_instances.Contains(instance)) return false;
            _instances.Add(instance);
            return true;
        }

        /// <summary>
        /// Queues the method on a background thread; each distinct method is kept once
        /// and run when the batch finishes.
        /// </summary>
        /// <param name="method"></param>
        public static void AddMethod(BatchProcessingMethod method)
        {
            _pendingMethods.Enqueue(method);
            // The abort flag is reset before the new worker starts, so the worker does not return
            // as soon as the queue is empty.
            if (_methodThread == null)
            {
                _manageQueueAbort = false;
                _methodThread = new Thread(ManageQueue);
                _methodThread.Start();
            }
        }

        private static void ManageQueue()
        {
            BatchProcessingMethod last = null;
            while (true)
            {
                BatchProcessingMethod method = null;
                if (_pendingMethods.TryDequeue(out method))
                {
                    // Checking against the last dequeued delegate skips the IndexOf search for
                    // runs of the same method; non-consecutive repeats are caught by IndexOf.
                    if (!method.Equals(last))
                    {
                        last = method;
                        var index = _methods.IndexOf(method);
                        if (index == -1)
                        {
                            _methods.Add(method);
                        }
                    }
                }
                else
                {
                    if (_manageQueueAbort)
                    {
                        // Re-checking after seeing the flag picks up items enqueued between the
                        // failed TryDequeue and the flag read, so they still reach _methods before
                        // the thread exits.
                        if (!_pendingMethods.IsEmpty)
                        {
                            continue;
                        }
                        return;
                    }
                    // Idle polling interval while no abort is requested.
                    Thread.Sleep(50);
                }
            }
        }
    }
}
