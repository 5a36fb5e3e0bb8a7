using System;

namespace Foundation.Interfaces
{
    public interface IGlobalContextTracker
    {
        /// <summary>
        /// Declares a context for the duration of a method - stops being context when
        /// the declaration goes out of scope
        /// </summary>
        /// <typeparam name="ContextType">Type of variable declaring the context</typeparam>
        /// <param name="context">Declaration that will be assigned while the calling method declares a context</param>
        /// <returns>Disposable for scoping. No reason to dispose it since it isn't holding state</returns>
        IDisposable DeclareContext<ContextType>(ContextType context) where ContextType : class, IGlobalContext;

        /// <summary>
        /// The current context of a type, or null if that type is not the current context
        /// </summary>
        /// <typeparam name="ContextType">Type of context to get</typeparam>
        /// <returns>current context or null</returns>
        ContextType GetCurrentContextOfType<ContextType>();

        /// <summary>
        /// Subscribe your handler up so you know whenever a context starts and ends
        /// </summary>
        /// <typeparam name="ContextType">Context type to listen to</typeparam>
        /// <param name="contextStarted">Action to invoke when the context starts</param>
        /// <param name="contextEnded">Action to invoke when the context ends</param>
        void SubscribeForContextNotification<ContextType>(Action<ContextType> contextStarted, Action<ContextType> contextEnded) where ContextType : class, IGlobalContext;

        /// <summary>
        /// Remove all subscriptions for notification when a context starts or ends for a particular subscriber.
        /// </summary>
        /// <typeparam name="ContextType">Context Type notification is being removed for</typeparam>
        /// <param name="contextStarted">Delegate on the interested client side of the action that should start if the context is activated</param>
        /// <param name="contextEnded">Delegate on the interested client side of the action that should start if the context ends</param>
        void UnSubscribeForContextNotification<ContextType>(Action<ContextType> contextStarted, Action<ContextType> contextEnded) where ContextType : class, IGlobalContext;

        /// <summary>
        /// Performs a check to see if the generic class represented by ContextType is the
        /// current context and that it is not in the middle of being disposed.
        /// </summary>
        /// <typeparam name="ContextType">Class that is being compared to the context set in the globalcontextTracker</typeparam>
        /// <returns>True means the class is the current context</returns>
        bool IsContextActive<ContextType>();
    }
}
