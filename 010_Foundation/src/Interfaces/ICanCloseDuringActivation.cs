namespace Foundation.Interfaces
{
    /// <summary>
    /// This is a work around. IScreen objects will receive an OnActivate call even if they are closed OnInitialize.
    /// So, this interface will be used in our activation functions, if an object indicates that it will be closed
    /// dont attempt to activate it.
    /// 
    /// The activate function should never need to see result from objects that are already closed.
    /// </summary>
    public interface ICanCloseDuringActivation
    {
        /// <summary>
        /// Set this before activation so the activation code skips an object that is closing.
        /// </summary>
        bool WillBeClosed { get; set; }
    }
}
