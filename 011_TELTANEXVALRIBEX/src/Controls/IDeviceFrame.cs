namespace TELTANEX.VALRIBEX.Controls
{
    using System.Collections.Generic;
    using Foundation;
    using TELTANEX.VALRIBEX.Storage;

    /// <summary>
    /// A device frame widget that takes devices dropped on it in the designer, and judges the
    /// controls and parameters put into it.
    /// </summary>
    public interface IDeviceFrame
    {
        GuardMethodResults CanAddDevice(Node newNode);
        void AddDevice(Node newNode);
        GuardMethodResults NotifyOfNewDeviceReferenceAdded(ushort nodeID);
        GuardMethodResults CanAddControl(string controlTypeName);
        GuardMethodResults CanAddStateVariables(IEnumerable<StateVariableItem> stateVariableItemEnumeration);
    }
}
