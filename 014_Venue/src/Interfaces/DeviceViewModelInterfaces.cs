using Foundation.Interfaces;

namespace Venue.ViewModels
{
    // The kinds of device view model the venue makes; selections and the device mode dialog
    // tell them apart by these.

    public interface IBlankDeviceViewModel : IDeviceViewModel
    {
    }

    public interface IWallControllerDeviceViewModel : IDeviceViewModel
    {
    }

    public interface ITranscendDeviceViewModel : IDeviceViewModel
    {
    }

    public interface IiOSDeviceViewModel : IDeviceViewModel
    {
    }

    public interface IAKGMcFlyDeviceViewModel : IDeviceViewModel
    {
    }

    public interface IThirdPartyNodeViewModel : IDeviceViewModel
    {
    }

    public interface IBLUGPXDeviceViewModel : IDeviceViewModel
    {
    }

    public interface IOnlyCobranetSoundwebDeviceViewModel : IDeviceViewModel
    {
    }

    public interface IBluLinkSoundwebDeviceViewModel : IDeviceViewModel
    {
    }

    public interface ICobranetSoundwebDeviceViewModel : IBluLinkSoundwebDeviceViewModel
    {
    }

    public interface IDanteSoundwebDeviceViewModel : IBluLinkSoundwebDeviceViewModel
    {
    }

    public interface IBLUDANDeviceViewModel : IDanteSoundwebDeviceViewModel
    {
    }

    public interface IAVBSoundwebDeviceViewModel : IBluLinkSoundwebDeviceViewModel
    {
        /// <summary>
        /// Whether the device's firmware can change stream modes.
        /// </summary>
        bool CanChangeStreamMode { get; }
    }

    public interface ICrownDCiDeviceViewModel : IDeviceViewModel
    {
    }

    public interface ICrownDCiDViewModel : ICrownDCiDeviceViewModel
    {
    }

    /// <summary>
    /// The device mode dialog.
    /// </summary>
    public interface IDeviceMode
    {
    }

    /// <summary>
    /// A view model that checks a property value before it is set.
    /// </summary>
    public interface IValidatePropertySetter
    {
        bool CanSetProperty(string propertyName, object newValue);
    }

    /// <summary>
    /// A node whose BLU link sync can be set.
    /// </summary>
    public interface ISupportBLULinkSyncProperty
    {
    }

    /// <summary>
    /// The BLU link sync choices a BLUDAN device offers.
    /// </summary>
    public enum BLUDANBLULinkSync
    {
        Default,
        BLULink
    }
}
