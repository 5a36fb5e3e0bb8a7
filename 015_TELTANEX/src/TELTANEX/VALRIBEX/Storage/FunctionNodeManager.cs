using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// The node manager (virtual device 0) of a function node.
    /// </summary>
    public class FunctionNodeManager : NodeManager
    {
        public FunctionNodeManager(ushort classID, FunctionNode node, IVenueElementKey key = null)
            : base(classID, node, key)
        {
        }
    }
}
