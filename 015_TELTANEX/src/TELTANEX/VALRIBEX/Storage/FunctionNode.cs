/*
 * A node that keeps two virtual devices: index 0 is a FunctionNodeManager and index 1 is a
 * FunctionVirtualDevice, which holds the function objects. There is meant to be one function
 * object per class ID. Function state variables are added to those objects either from venue-file
 * XML or from parameters. Each one is subscribed to GrimReaper, so that when it is reaped
 * FunctionSVReaped removes it from its object. ToXml writes the node key and every object on the
 * index-1 device, and ResetFromXml rebuilds those objects. On a server with
 * FunctionStateVariableFactory.ServerNode set, legacy lookups and state variable creation can
 * defer to that server node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Networking;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
    public class FunctionNode : Node
    {

        /// <summary>
        /// The index-1 device; every function object, lookup by class ID and save to XML goes
        /// through it.
        /// </summary>
        private VirtualDevice _vd;
        /// <summary>
        /// The index-0 manager device; it is registered in VirtualDevices but not written by ToXml.
        /// </summary>
        private VirtualDevice _nm;
        private IFSVExplorerService _fsvExplorerService;
        private IBehaviorStore _behaviorStore;

        /// <summary>
        /// Gets a factory object for creating preset group StateVariable keys.
        /// </summary>
        [Browsable(false)]
        protected static IRalrarexPresetKeyFactory RalrarexPresetKeyFactory
        {
            // Resolved from the service locator on each access, so nothing is cached here.
            get { return ServiceLocator.Instance.GetService<IRalrarexPresetKeyFactory>(); }
        }

        // Constructor method / initializes base class Node(),NodeManager, and function VirtualDevice
        public FunctionNode(ushort address, bool online, IQMessaging msg, IFSVExplorerService fsvExplorerService, IBehaviorStore behaviorStore, IVenueElementKey key = null)
            : base(address, online, msg, key)
        {
            // A key passed in by the caller is kept; a fresh Node key is made only when none was
            // given.
            if (Key == null)
                Key = KeyFactory.MakeNewKey(VenueElementKeyType.Node);
            _fsvExplorerService = fsvExplorerService;
            _behaviorStore = behaviorStore;
            _ClassName = "Virtual Node";

            _nm = VirtualDeviceFactory(0);
            // Runs before the Add below, so an existing device with the same index is logged and
            // dropped rather than kept beside the new one.
            CheckVirtualDevice(_nm.Index);
            VirtualDevices.Add(_nm);

            _vd = VirtualDeviceFactory(1);
            CheckVirtualDevice(_vd.Index);
            VirtualDevices.Add(_vd);

            BusyClear();

        }
        /// <summary>
        /// Guards VirtualDevices against two devices with the same index, by logging a failure and
        /// removing the older one.
        /// </summary>
        private void CheckVirtualDevice(byte index)
        {
            if (VirtualDevices.Contains(index))
            {
                TelnetLog.Fail("Function State Variable virtual device already added!");
                VirtualDevices.Remove(index);
            }

        }

        /// <summary>
        /// Index 0 gives the node manager; any other index gives a FunctionVirtualDevice with that
        /// index. Both are built with the same class value.
        /// </summary>
        public override VirtualDevice VirtualDeviceFactory(byte vdIndex = 0)
        {
            VirtualDevice vd;

            if (vdIndex == 0)
            {
                vd = new FunctionNodeManager(0xB24D, this);
            }
            else
            {
                vd = new FunctionVirtualDevice(0xB24D, vdIndex, this);
            }

            return vd;
        }


        /// <summary>
        /// Creates an object only when none exists for the class ID and returns null otherwise. The
        /// new address is the current object count plus one, so with 2 objects the new one gets
        /// address 3.
        /// </summary>
        internal FunctionObject AddFunctionObject(ushort classID)
        {
            FunctionObject newFO = null;
            IEnumerable<FunctionObject> objectEnum = _vd.Objects.FindObjectByClassId(classID).OfType<FunctionObject>();
            if (objectEnum.Count() == 0)
            {
                newFO = new FunctionObject(classID, (uint)(_vd.Objects.Count + 1), _vd);

                _vd.Objects.Add(newFO);
            }
            return newFO;
        }

        internal FunctionObject AddFunctionObject(XElement xmlBlock, IFunctionStateVariableFactory fsvFactory, ISVFunctionFactory functionFactory, IControlLinkManager clm)
        {
            FunctionObject newFO = null;
            // ushort.Parse throws if the attribute value is not a number in 0–65535, and .Value
            // throws a NullReferenceException if the attribute is absent.
            ushort classID = ushort.Parse(xmlBlock.Attribute("FunctionObjectClassID").Value);
            ushort addr = ushort.Parse(xmlBlock.Attribute("FunctionObjectAddress").Value);
            IVenueElementKey fOKey = null;
            // Only files of loading version 15 or later carry an object key; older files get null
            // here.
            if (VenueFileHeader.loadingVersion >= 15F)
            {
                fOKey = KeyFactory.MakeKeyFromXml(xmlBlock.Element("FunctionObjectKey").Elements().First());
            }
            newFO = new FunctionObject(classID, addr, _vd, fOKey);
            // The object is registered on the device and with the explorer service before
            // ResetFromXElement restores its contents from the block.
            _vd.Objects.Add(newFO);
            _fsvExplorerService.AddFunctionObject(newFO);
            newFO.ResetFromXElement(xmlBlock, fsvFactory, functionFactory, clm);
            return newFO;
        }

        internal FunctionStateVariable AddNewFunctionSV(XElement xmlBlock)
        {
            ushort fSvClassID = ushort.Parse(xmlBlock.Attribute("FunctionSVClassID").Value);
            string name = xmlBlock.Attribute("FunctionSVName").Value;
            FunctionSVMode fSVMode = (FunctionSVMode)Enum.Parse(typeof(FunctionSVMode), xmlBlock.Attribute("FunctionSVMode").Value);
            SVFLAGS2 fSVFlags = (SVFLAGS2)Enum.Parse(typeof(SVFLAGS2), xmlBlock.Attribute("FunctionSVFlags2").Value);
            IVenueElementKey owner = null;
            // Files before version 15 store the owner only as a Node key string.
            if (VenueFileHeader.loadingVersion < 15F)
            {
                owner = KeyFactory.MakeKeyFromString(xmlBlock.Attribute("FunctionSVOwner").Value, VenueElementKeyType.Node);
            }
            else
            {
                FSVOwnerType ownerType = (FSVOwnerType)Enum.Parse(typeof(FSVOwnerType), xmlBlock.Attribute("FunctionSVOwnerType").Value);
                switch (ownerType)
                {
                    case FSVOwnerType.Node:
                        owner = KeyFactory.MakeKeyFromString(xmlBlock.Attribute("FunctionSVOwner").Value, VenueElementKeyType.Node);
                        break;
                    case FSVOwnerType.ParameterPresetGroup:
                        owner = RalrarexPresetKeyFactory.MakeKeyFromString(xmlBlock.Attribute("FunctionSVOwner").Value) as IVenueElementKey;
                        break;
                    // An unknown owner type is logged and leaves the owner null.
                    default:
                        TelnetLog.Fail("Unknown Function Owner Type");
                        break;
                }
            }
            ushort svID = ushort.Parse(xmlBlock.Attribute("FunctionSVID").Value);
            FSVPathLabelBehaviorType bType = FSVPathLabelBehaviorType.None;
            XAttribute bAttr = xmlBlock.Attribute("FunctionSVBehaviorType");
            // The behavior attribute is optional; if it is missing or does not parse, the type
            // falls back to None.
            if (bAttr != null)
            {
                if (!Enum.TryParse<FSVPathLabelBehaviorType>(bAttr.Value, out bType))
                {
                    bType = FSVPathLabelBehaviorType.None;
                }
            }
            IFSVPathLabelBehavior fsvBehavior = _behaviorStore.GetBehaviorFromStore(bType);
            IEnumerable<FunctionObject> fos = _vd.Objects.FindObjectByClassId(fSvClassID).OfType<FunctionObject>();
            // Loading assumes the object for this class ID was already created from the same file;
            // First throws if none was found.
            TelnetLog.Assert(fos.Count() == 1);
            FunctionObject fo = fos.First();
            IVenueElementKey key = null;
            if (VenueFileHeader.loadingVersion >= 15F)
            {
                key = KeyFactory.MakeKeyFromXml(xmlBlock.Element("FunctionSVKey").Elements().First());
            }
            // The state variable starts with an empty function list and keeps the SV ID stored in
            // the file, not a newly chosen index.
            FunctionStateVariable newFSV = new FunctionStateVariable(fSvClassID, name, new List<ISVFunction>(), svID, fo, fSVMode, fsvBehavior, fSVFlags, owner, key);
            fo.AddFSV(newFSV);
            // Reaping the state variable later calls FunctionSVReaped, which detaches it from its
            // object.
            GrimReaper.Instance.SubscribeForFuneralInvitation(newFSV, FunctionSVReaped);
            return newFSV;
        }

        /// <summary>
        /// Creates a new Function State Variable 
        /// </summary>
        /// <param name="svKey">optional, if null, a new key will be constructed</param>
        internal IVenueElementKey AddNewFunctionSV(ushort classID, string name, List<ISVFunction> functions, FunctionSVMode functionMode, FSVPathLabelBehaviorType pathLabelBehaviorType, SVFLAGS2 flags = SVFLAGS2.None, IVenueElementKey functionOwner = null, IVenueElementKey svKey = null)
        {

            FunctionObject newFO = null;
            IEnumerable<FunctionObject> objectEnum = _vd.Objects.FindObjectByClassId(classID).OfType<FunctionObject>();
            // Reuses the single object for this class ID or creates it on first use.
            if (objectEnum.Count() == 0)
            {
                newFO = AddFunctionObject(classID);
            }
            else if (objectEnum.Count() == 1)
            {
                newFO = objectEnum.First();
            }
            else
            {
                TelnetLog.Fail("Cannot have multiple FunctionObjects for the same classID!");
            }

            // Takes the first free index in the object, so a new state variable fills gaps left by
            // removed ones.
            ushort index = newFO.GetFirstAvailableIndex();
            IFSVPathLabelBehavior fsvBehavior = _behaviorStore.GetBehaviorFromStore(pathLabelBehaviorType);
            FunctionStateVariable fsv = new FunctionStateVariable(classID, name, functions, index, newFO, functionMode, fsvBehavior, flags, functionOwner, svKey);
            newFO.AddFSV(fsv);
            GrimReaper.Instance.SubscribeForFuneralInvitation(fsv, FunctionSVReaped);
            // Returns the key, which is svKey when the caller gave one.
            return fsv.Key;
        }

        /// <summary>
        /// The GrimReaper callback: it finds the owning object through the object part of the state
        /// variable's address.
        /// </summary>
        private void FunctionSVReaped(object FunctionSV)
        {
            FunctionStateVariable fsvtoRemove = FunctionSV as FunctionStateVariable;
            if (fsvtoRemove == null)
            {
                TelnetLog.Fail("Failed conversion to StateVariable");
            }

            FunctionObject fo = _vd.FindObjectByAddress(fsvtoRemove.Address.ObjectAddress.Obj) as FunctionObject;
            TelnetLog.Assert(fo != null);

            // Removal is skipped when the object no longer holds this SV ID, so a repeated
            // notification does nothing.
            if (fo.StateVariables.Contains(fsvtoRemove.Address.SVID))
            {
                fo.RemoveFSV(fsvtoRemove);
            }
        }

        // Method for saving to venue file
        public XElement ToXml()
        {
            // Writes FunctionNode containing FunctionNodeKey (the node key) and FunctionObjects
            // (one element per object on the index-1 device).
            XElement root = new XElement("FunctionNode");
            // save our Node key
            XElement keyNode = new XElement("FunctionNodeKey");
            keyNode.Add(Key.ToXml());
            root.Add(keyNode);

            // save the list of FunctionObjects
            XElement funcObjs = new XElement("FunctionObjects");
            foreach (FunctionObject fo in _vd.Objects)
            {
                funcObjs.Add(fo.ToXml());
            }
            root.Add(funcObjs);

            return root;
        }

        /// <summary>
        /// Every child element is read as one function object block, matching the children ToXml
        /// places under FunctionObjects. Existing objects are not cleared first.
        /// </summary>
        public void ResetFromXml(XElement xmlBlock, IFunctionStateVariableFactory fsvFactory, ISVFunctionFactory functionFactory, IControlLinkManager clm)
        {
            foreach (XElement el in xmlBlock.Elements())
            {
                AddFunctionObject(el, fsvFactory, functionFactory, clm);
            }
        }

        public override Object FindObjectByAddressLegacy(IQNetAddress Addr, bool searchAppNode = false)
        {
            // On a server, legacy lookups go to the server node unless searchAppNode asks for this
            // node itself.
            if (ApplicationState.IsServer && FunctionStateVariableFactory.ServerNode != null && !searchAppNode)
            {
                return FunctionStateVariableFactory.ServerNode.FindObjectByAddressLegacy(Addr);
            }
            return base.FindObjectByAddressLegacy(Addr);
        }

        public override StateVariable StateVariableFactory(ushort classID, ushort index, Object o, IVenueElementKey key = null)
        {
            if (ApplicationState.IsServer && FunctionStateVariableFactory.ServerNode != null)
            {
                ISoundwebLondonObject serverObject = o as ISoundwebLondonObject;
                // On a server, an existing state variable at this index on a Soundweb London
                // object is returned instead of creating a new one.
                if (serverObject != null && o.StateVariables.Contains(index))
                {
                    return o.StateVariables[index];
                }
            }
            return base.StateVariableFactory(classID, index, o, key);
        }
        public override void Dispose()
        {
            // Resets the explorer service's app node before the base node is disposed.
            _fsvExplorerService.ResetAppNode();
            base.Dispose();
        }
    }
}
