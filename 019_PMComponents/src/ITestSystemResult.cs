namespace PMComponents
{
    /// <summary>
    /// The window that shows the results of the system test of the circuits.
    /// </summary>
    public interface ITestSystemResult
    {
    }
}
