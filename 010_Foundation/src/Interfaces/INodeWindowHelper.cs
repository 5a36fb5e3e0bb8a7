namespace Foundation.Interfaces
{
    /// <summary>
    /// Provides access to utility functions associated with node windows
    /// </summary>
    /// <remarks>
    /// By providing an interface, utilities can make use of functions available within the application assemblies without
    /// having to have a reference to those assemblies.
    /// </remarks>
    public interface INodeWindowHelper
    {
    /// <summary>
    /// Closes all forms associated with the specified device.
    /// </summary>
    void CloseFormsAssociatedWithDevice(IAddressableDevice device);

    /// <summary>
    /// Updates all open device panels
    /// </summary>
    void UpdateDevicePanels();
        
    /// <summary>
    /// Finds the view-model referenced by the specified form id
    /// </summary>
    IMobilePane FindPaneWithFormId(Utilities.FormId formToFind);
        
    }
}
