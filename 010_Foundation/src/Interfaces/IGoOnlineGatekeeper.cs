namespace Foundation.Interfaces
{
    /// <summary>
    /// Single check point run before going online.
    /// </summary>
    public interface IGoOnlineGatekeeper
    {
        /// <summary>
        /// Ensures that confeguration has been set up to sucessfully go online.
        /// </summary>
        /// <param name="showWarnings">Flag used to show UI warnings</param>
        /// <param name="bypassCompileCheck">Provided so that FactoryTest can still successfully be run after modifying logic</param>
        /// <returns>True if NO errors were encountered while verifying logic.</returns>
        bool DoGoOnlineChecks(bool showWarnings, bool bypassCompileCheck);
    }
}
