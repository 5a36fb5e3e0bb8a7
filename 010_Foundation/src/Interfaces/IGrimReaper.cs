using System;
using System.Linq;
using Foundation.Events;
using Utilities;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Central disposal service: it reaps objects, notifies subscribers before they go, and tracks
    /// application shutdown.
    /// </summary>
    public interface IGrimReaper
    {
        /// <summary>
        /// Makes sure that the proper clean up method is called on the object. Either DisposeAndIgnoreExceptions,
        /// or via the interface for ICleanMe.
        /// </summary>
        /// <param name="doomedObject"></param>
        void Reap(object doomedObject);

        /// <summary>
        /// Registers a callback that should be invoked if the given object is about to be destroyed through a call to Reap
        /// </summary>
        /// <param name="doomedObject">Object to watch for destruction validity</param>
        /// <param name="callback">Method to call if the object is facing destruction</param>
        void SubscribeForFuneralInvitation(object doomedObject, FinalFarewell callback);

        /// <summary>
        /// True once BeginApocalypse has started shutdown teardown.
        /// </summary>
        bool IsApocalypse { get; }

        /// <summary>
        /// Warning step that comes before BeginApocalypse.
        /// </summary>
        void WarnOfApocalypseImminent();

        void BeginApocalypse();

        /// <summary>
        /// Settable flag recording that a shutdown has been asked for.
        /// </summary>
        bool ApocalypseRequested { get; set; }

        /// <summary>
        /// Takes all the previously added final farewell callbacks for doomedObject, and makes them all into 
        /// one big noop. This is useful when, for example, T implements Dispose(), and you wrote a finalizer
        /// that simply called .Dispose. Since the object isn't set to Null and the finalizer would run anyway, 
        /// there wouldn't be any way around the parent from knowing whether or not the finalizer has already been
        /// run or not, thus causing an exception in release mode, and some sort of unexpected behavior which would
        /// be hard to track down in debug mode.
        /// </summary>
        void MarkAsAlreadyDone(object doomedObject, CleanupMethod method);
        /// <summary>
        /// Overload that works with a FinalFarewell callback instead of a CleanupMethod.
        /// </summary>
        void MarkAsAlreadyDone(object doomedObject, FinalFarewell method);

        /// <summary>
        /// Ensures the object is reaped at some later point rather than immediately.
        /// </summary>
        void EnsureEventualDoom(object doomedObject);

        /// <summary>
        /// Lets cleanup code detect re-entry while an object is being torn down.
        /// </summary>
        bool IsObjectBeingReaped(object possiblyDoomedObject);
    }
}
