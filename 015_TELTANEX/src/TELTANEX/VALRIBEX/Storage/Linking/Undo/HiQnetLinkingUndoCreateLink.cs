/*
 * Undoable command that creates a link on a linking virtual device from a creation package. The
 * first Execute builds the link: it chooses an address, sets the thing type, name and link type,
 * resolves the keys of the things to link, attaches them, adds the link to the device and saves it
 * to the command's file. Redo rebuilds the link from that file rather than repeating the build,
 * and Unexecute disposes the link and removes it from the device. Both directions return false
 * when the virtual device is not found.
 */
using Foundation;
using Foundation.Interfaces;
using System.Collections.Generic;

namespace TELTANEX.VALRIBEX.Storage.Linking.Undo
{
    public class HiQnetLinkingUndoCreateLink : HiQnetLinkingUndoCreateDeleteLinkBase
    {
        private HiQnetLinkCreationPackage _linkPackage;
        private bool _hasExecuted;
        public HiQnetLinkingUndoCreateLink(HiQnetLinkCreationPackage linkPackage, IVenueElementKey hqVirtualDeviceKey, IHiQnetLinkServicePackage hqLinkServicePackage)
            : base(hqVirtualDeviceKey, hqLinkServicePackage)
        {
            _linkPackage = linkPackage;
            _hasExecuted = false;
        }
        #region ICommand Members
        public override bool Execute()
        {
            IHiQnetLinkVirtualDevice vd = _hqLinkServicePackage.HQLinkManager.FindLinkVD(_hqVirtualDeviceKey);
            if (vd != null)
            {
                IHiQnetLinkObject linkModel;
                if (!_hasExecuted)
                {
                    _hasExecuted = true;
                    uint linkAddress;
                    // An explicit address in the package wins; with no address the device supplies
                    // its next object index.
                    if (_linkPackage.Address != null)
                    {
                        linkAddress = (uint)_linkPackage.Address;
                    }
                    else
                    {
                        linkAddress = vd.GetNextObjectIndex();
                    }
                    linkModel = vd.LinkObjectFactory(linkAddress, _linkPackage.Key);
                    linkModel.SupportedHQThingType = _linkPackage.SupportedHiQnetThingType;
                    // A null, empty or whitespace-only name leaves whatever name the factory gave
                    // the link.
                    if (!string.IsNullOrWhiteSpace(_linkPackage.Name))
                    {
                        linkModel.Name = _linkPackage.Name;
                    }
                    linkModel.SetLinkType(_linkPackage.LinkType);
                    List<IHiQnetThing> linkedThings = new List<IHiQnetThing>();
                    // LinkedSVKeys are looked up as state variables or as HiQnet objects depending
                    // on the supported thing type. A key that resolves to nothing is logged and
                    // skipped, so the link is still created with the rest. For any other type the
                    // list stays empty and the link gets no attached things.
                    if (_linkPackage.SupportedHiQnetThingType == HiQnetThingType.STATE_VARIABLE)
                    {
                        foreach (IVenueElementKey key in _linkPackage.LinkedSVKeys)
                        {
                            IDeviceStateVariable sv = _hqLinkServicePackage.HQStateVariableManager.FindStateVariableByKey(key);
                            if (sv != null)
                            {
                                linkedThings.Add(sv);
                            }
                            else
                            {
                                TelnetLog.Fail("Could not find state variable during link creation");
                            }
                        }
                    }
                    else if (_linkPackage.SupportedHiQnetThingType == HiQnetThingType.OBJECT)
                    {
                        foreach (IVenueElementKey key in _linkPackage.LinkedSVKeys)
                        {
                            IHiQnetObject hqObject = _hqLinkServicePackage.HQObjectManager.FindObjectByKey(key);
                            if (hqObject != null)
                            {
                                linkedThings.Add(hqObject);
                            }
                            else
                            {
                                TelnetLog.Fail("Could not find object during link creation");
                            }
                        }
                    }
                    else
                    {
                        TelnetLog.Fail("Unrecognized hiqnet thing type");
                    }
                    linkModel.LinkControl.AttachHQThings(linkedThings);
                    vd.AddLink(linkModel);
                    // Saved after attaching and adding, so the file holds the finished link that
                    // redo reloads.
                    CacheLink(linkModel);
                }
                else
                {
                    linkModel = UncacheLink();
                    vd.AddLink(linkModel);                    
                }
                // Set on both paths, so Unexecute can find the link again by key after a redo.
                HQLinkKey = linkModel.Key;
                _hqLinkServicePackage.HQLinkEventService.NotifyOfHiQnetLinkChanged(linkModel.Key, LinkChangeType.CREATED);
                return true;
            }
            else
            {
                TelnetLog.Fail("Could not find linking virtual device for link model creation");
                return false;
            }
        }
        public override bool Unexecute()
        {
            IHiQnetLinkVirtualDevice vd = _hqLinkServicePackage.HQLinkManager.FindLinkVD(_hqVirtualDeviceKey);
            IHiQnetLinkObject linkModel = _hqLinkServicePackage.HQLinkManager.FindLink(HQLinkKey);
            if (vd != null && linkModel != null)
            {
                // The DELETED notice goes out while the link is still alive and on the device, and
                // Dispose runs before the link is removed from the device.
                _hqLinkServicePackage.HQLinkEventService.NotifyOfHiQnetLinkChanged(linkModel.Key, LinkChangeType.DELETED);
                linkModel.Dispose();
                vd.RemoveLink(linkModel);
                return true;
            }
            else
            {
                TelnetLog.Fail("Could not find necessary components for link uncreation");
                return false;
            }
        }
        #endregion
    }
}
