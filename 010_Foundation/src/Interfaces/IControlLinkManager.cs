/*
 * Links controls to device state variables by network address and SV ID. Controls are added or
 * removed per address, a state variable is fetched by address and ID and attached to the yearning
 * controls, and attachments are updated for one address and SV ID.
 */
using Utilities;

namespace Foundation.Interfaces
{
    public interface IControlLinkManager
    {
        IDeviceStateVariable GetStateVariable(IQNetAddress iQNetAddress, ushort svId);
        void AttachStateVariableToYearningControls(IDeviceStateVariable sv);
        void UpdateAttachmentOfControlsForSVID(IQNetAddress objectAddr, ushort svid);
        void AddControl(IQNetAddress iAddr, IHProControl ctrl);
        void RemoveControl(IQNetAddress iAddr, IHProControl ctrl);
    }
}
