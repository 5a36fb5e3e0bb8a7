namespace Foundation.Interfaces
{
    /// <summary>
    /// Names one venue file kept on a device of the network, as the network file readers and
    /// deleters take it.
    /// </summary>
    public class DesignFileNodeHeader
    {
    }
}
