namespace TELTANEX.VALRIBEX.Controls
{
    using Foundation;
    using TELTANEX.VALRIBEX.Storage;

    /// <summary>
    /// A device frame widget that takes devices dropped on it in the designer.
    /// </summary>
    public interface IDeviceFrame
    {
        GuardMethodResults CanAddDevice(Node newNode);
        void AddDevice(Node newNode);
        GuardMethodResults NotifyOfNewDeviceReferenceAdded(ushort nodeID);
    }
}
