using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Makes and finds the application's function state variables. They live on one virtual
    /// function node at the application's HiQnet address, which is saved with the venue.
    /// </summary>
    public class FunctionStateVariableFactory : IFunctionStateVariableFactory
    {
        private readonly IFSVExplorerService _fsvExplorerService;
        private readonly IBehaviorStore _behaviorStore;
        private readonly ISVFunctionFactory _functionFactory;
        private readonly IControlLinkManager _clm;
        private readonly INetworkPreferences _preferences;
        private FunctionNode _node;

        /// <summary>
        /// On a server, the function node whose objects the application's own node answers for.
        /// </summary>
        public static FunctionNode ServerNode { get; set; }

        public FunctionStateVariableFactory(IFSVExplorerService fsvExplorerService, IBehaviorStore behaviorStore,
                                            ISVFunctionFactory functionFactory, IControlLinkManager clm, IPreferences preferences)
        {
            _fsvExplorerService = fsvExplorerService;
            _behaviorStore = behaviorStore;
            _functionFactory = functionFactory;
            _clm = clm;
            _preferences = preferences;
            ApplicationAddress = OldApplicationAddress = PreferredAddress;
        }

        public ushort ApplicationAddress { get; private set; }

        public ushort OldApplicationAddress { get; private set; }

        private ushort PreferredAddress
        {
            get { return _preferences == null ? (ushort)0 : _preferences.AppIQNetAddrInfo; }
        }

        /// <summary>
        /// The function node, made at the application address when first needed.
        /// </summary>
        private FunctionNode Node
        {
            get
            {
                if (_node == null)
                {
                    InitializeVenueNode(ApplicationAddress);
                }

                return _node;
            }
        }

        public void InitializeVenueNode(ushort address, IVenueElementKey key = null)
        {
            Cleanup();
            ApplicationAddress = address;
            // The node is virtual: it sends nothing, so it has no messaging.
            _node = new FunctionNode(address, true, null, _fsvExplorerService, _behaviorStore, key);
        }

        public IFunctionStateVariable MakeFunctionSV(XElement xmlBlock)
        {
            return Node.AddNewFunctionSV(xmlBlock);
        }

        public IVenueElementKey MakeFunctionSV(ushort classID, string name, List<ISVFunction> functions, FunctionSVMode functionMode,
                                               FSVPathLabelBehaviorType pathLabelBehaviorType, SVFLAGS2 flags = SVFLAGS2.None,
                                               IVenueElementKey functionOwner = null, IVenueElementKey svKey = null)
        {
            return Node.AddNewFunctionSV(classID, name, functions, functionMode, pathLabelBehaviorType, flags, functionOwner, svKey);
        }

        public IFunctionStateVariable FindFSV(IVenueElementKey key)
        {
            return AllFSVs.FirstOrDefault(fsv => fsv.Key.Equals(key));
        }

        public IVenueElementKey Pre14LegacyFileLoadHelper_FindSVKey(uint objectAddress, ushort svId)
        {
            var fsv = AllFSVs.FirstOrDefault(sv => sv.Parent.Address == objectAddress && sv.ID == svId);
            return fsv == null ? null : fsv.Key;
        }

        /// <summary>
        /// An address made under the old application address points at the current one.
        /// </summary>
        public StateVariableAddress GenerateSVAddressToMatchApplicationAddress(StateVariableAddress address)
        {
            if (address.ObjectAddress.node != OldApplicationAddress)
            {
                return address;
            }

            var obj = address.ObjectAddress;
            return new StateVariableAddress(new IQNetAddress(ApplicationAddress, obj.vd, obj.Obj), address.SVID);
        }

        public void Cleanup()
        {
            if (_node != null)
            {
                _node.Dispose();
                _node = null;
            }
        }

        public XElement ToXml()
        {
            return Node.ToXml();
        }

        /// <summary>
        /// Makes the node again from the block ToXml wrote, with its saved key.
        /// </summary>
        public void ResetFromXml(XElement xmlBlock)
        {
            var keyElement = xmlBlock.Element("FunctionNodeKey");
            IVenueElementKey key = keyElement == null ? null : VenueElementKeyFactory.Instance.MakeKeyFromXml(keyElement.Elements().First());
            InitializeVenueNode(ApplicationAddress, key);
            var objects = xmlBlock.Element("FunctionObjects");
            if (objects != null)
            {
                _node.ResetFromXml(objects, this, _functionFactory, _clm);
            }
        }

        /// <summary>
        /// New variables take the preferences' address; those made before keep theirs.
        /// </summary>
        public void SetVenueNodeToAddressInPreferences()
        {
            OldApplicationAddress = ApplicationAddress;
            ApplicationAddress = PreferredAddress;
        }

        /// <summary>
        /// The node and every variable on it move to the preferences' address.
        /// </summary>
        public void SetVenueNodeToNewAppAddressInPreferences()
        {
            ApplicationAddress = OldApplicationAddress = PreferredAddress;
            Node.Address = ApplicationAddress;
        }

        private IEnumerable<FunctionStateVariable> AllFSVs
        {
            get
            {
                return Node.VirtualDevices.Collection.Where(vd => vd != null)
                           .SelectMany(vd => vd.Objects.Collection)
                           .SelectMany(o => o.StateVariables.Collection)
                           .OfType<FunctionStateVariable>();
            }
        }
    }
}
