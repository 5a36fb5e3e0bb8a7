namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// The virtual device of a function node that holds its function objects.
    /// </summary>
    public class FunctionVirtualDevice : VirtualDevice
    {
        public FunctionVirtualDevice(ushort classID, byte index, Node node)
            : base(classID, index, node)
        {
        }
    }
}
