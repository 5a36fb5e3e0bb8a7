using System.Collections.Generic;
using System.Xml.Linq;

namespace Foundation.Interfaces
{
    /// <summary>
    /// Creates, finds and serialises function state variables, and manages the application address
    /// they are given.
    /// </summary>
    public interface IFunctionStateVariableFactory
    {
        IFunctionStateVariable MakeFunctionSV(XElement xmlBlock);

        /// <summary>
        /// Returns the key of the new FSV rather than the object itself; flags, owner and key are
        /// optional.
        /// </summary>
        IVenueElementKey MakeFunctionSV(
            ushort classID, 
            string name,
            List<ISVFunction> functions,
            FunctionSVMode functionMode,
            FSVPathLabelBehaviorType pathLabelBehaviorType, 
            SVFLAGS2 flags = SVFLAGS2.None,
            IVenueElementKey functionOwner = null,
            IVenueElementKey svKey = null);

        /// <summary>
        /// Maps an address onto the current application address so that generated addresses stay
        /// consistent.
        /// </summary>
        StateVariableAddress GenerateSVAddressToMatchApplicationAddress(StateVariableAddress address);
        void Cleanup();

        /// <summary>
        /// The key is optional and defaults to null.
        /// </summary>
        void InitializeVenueNode(ushort address, IVenueElementKey key = null);
        IFunctionStateVariable FindFSV(IVenueElementKey key);

        /// <summary>
        /// Find the key of an SV given the legacy address and Id.
        /// </summary>
        /// <param name="objectAddress">The legicay fsv address</param>
        /// <param name="svId">The SV Id on the device</param>
        IVenueElementKey Pre14LegacyFileLoadHelper_FindSVKey(uint objectAddress, ushort svId);

        /// <summary>
        /// ToXml and ResetFromXml persist the whole factory state, in addition to each FSV's own
        /// XML.
        /// </summary>
        XElement ToXml();
        void ResetFromXml(XElement xmlBlock);

        /// <summary>
        /// Turn off Clone Application Mode, and make anything that was created BEFORE the switch use
        /// its original address still, while new ones will have the app address
        /// </summary>
        void SetVenueNodeToAddressInPreferences();

        /// <summary>
        /// Force all FSVs to use new addresses
        /// </summary>
        void SetVenueNodeToNewAppAddressInPreferences();

        /// <summary>
        /// OldApplicationAddress keeps the previous address so FSVs created before a switch can
        /// keep using it.
        /// </summary>
        ushort ApplicationAddress { get; }
        ushort OldApplicationAddress { get; }
    }
}
