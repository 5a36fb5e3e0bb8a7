namespace Foundation.Interfaces
{
    /// <summary>
    /// Interface to be implemented by ViewModels that contain Program blocks
    /// that allows us to know when to let the user do things while waiting
    /// for a compile to complete.
    /// </summary>
    public interface IWaitOnCompilesToComplete
    {
        /// <summary>
        /// Indicates whether or not the IWaitOnCompilesToComplete instance is currently
        /// in the middle of a program block compile operation.
        /// </summary>
        bool IsCompiling { get;  }

        /// <summary>
        /// Indicates whether or not The IWaitOnCompilesToComplete instance has encountered
        /// an exceptional condition during compile.
        /// </summary>
        bool IsError { get; }

        /// <summary>
        /// Causes the implementing class to wait for a compile to complete.
        /// </summary>
        void WaitForCompiles();

        /// <summary>
        /// Causes the implementing classes logic to flush.
        /// </summary>
        void FlushLogic();

        /// <summary>
        /// Causes the implementing classes logic to pause.
        /// </summary>
        void PauseLogic();
         
        /// <summary>
        /// Causes the implementing classes logic to restart.
        /// </summary>
        void RestartLogic();
    }
}
