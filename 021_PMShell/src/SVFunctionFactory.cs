namespace PMShell
{
    using Foundation.Interfaces;

    /// <summary>
    /// The state-variable function factory the application module registers; its interface asks
    /// for nothing yet.
    /// </summary>
    public class SVFunctionFactory : ISVFunctionFactory
    {
    }
}
