using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// The venue itself: the collection every device and folder of the venue is in. Its path is
    /// "\".
    /// </summary>
    public class RootNodeCollection : NodeCollection
    {
        public RootNodeCollection()
            : base(string.Empty, KeyFactory.MakeNewKey(VenueElementKeyType.RootDesignation))
        {
        }

        public override bool CanCutAndCopy
        {
            get { return false; }
        }
    }
}
