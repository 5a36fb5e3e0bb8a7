/*
 * Represents one link as a HiQnet Object hosted by a link virtual device. Each link owns an on/off
 * state variable with id 0, created in the constructor, and an ILinkController that is built by
 * the service package for the current link type. SupportedHQThingType may be set only once and
 * decides which link-type enum is read back. ToXml and FromXml write and read the link after the
 * base object's data, in the same order. Renames, host moves, type changes and attach/detach
 * requests are wrapped in undo commands. Those commands call back into SetLinkType,
 * SetAddressWithoutNotificationOrVDCorrection and LinkControl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

using Foundation;
using Foundation.Enumerations;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage.Linking.Undo;
using Utilities;
using Utilities.Tools;
using System.ComponentModel;


namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// HiQnet Link Model
    /// </summary>
    public class HiQnetLinkObject : Object, IHiQnetLinkObject
    {
        /// <summary>
        /// Element written right after the base object's data; FromXml expects it as the next node.
        /// </summary>
        public static string XML_ELEMENT_NAME = "LinkModel";

        public const ushort LINKING_OBJECT_CLASS_ID = 0x18E;

        /// <summary>
        /// Id of the on/off state variable, used both when it is created and when LinkingOnOffSV
        /// looks it up.
        /// </summary>
        private const ushort ON_OFF_SV_ID = 0;

        /// <summary>
        /// Placeholder name; the SupportedHQThingType setter swaps a default name in only while
        /// Name still equals this exact text.
        /// </summary>
        private const string UNINITIALIZED_LINK_NAME = "LINK TYPE NOT SET";

        private ILinkController _controller;

        private ISynchronizeInvoke _synchronizer;

        private IHiQnetLinkServicePackage _hqLinkServicePackage;

        /// <summary>
        /// Starts as UNKNOWN; the property setter accepts only one real assignment.
        /// </summary>
        private HiQnetThingType _supportedHQThingType;

        /// <summary>
        /// The link virtual device that holds this link.
        /// </summary>
        public new IHiQnetObject Parent
        {
            get { return base.Parent as IHiQnetObject; }
        }

        public HiQnetLinkObject(UInt32 address, object parent, IHiQnetLinkServicePackage hqLinkServicePackage, IVenueElementKey key = null)
            : base(LINKING_OBJECT_CLASS_ID, address, parent, key)
        {
            _supportedHQThingType = HiQnetThingType.UNKNOWN;

            // A fresh HiQnetLink key is assigned only when Key is still null after base
            // construction and the venue being loaded is older than version 16.
            if (Key == null && VenueFileHeader.loadingVersion < 16.0f)
            {
                IVenueElementKey newKey = VenueElementKeyFactory.Instance.MakeNewKey(VenueElementKeyType.HiQnetLink);

                AssignNewKey(newKey);
            }

            _hqLinkServicePackage = hqLinkServicePackage;

            _synchronizer = ServiceLocator.Instance.GetService<ISynchronizeInvoke>();

            // The placeholder is set here so that a later first assignment of SupportedHQThingType
            // can replace it with a type-specific default.
            Name = UNINITIALIZED_LINK_NAME;

            // The on/off state variable exists from construction on, so controllers built later in
            // FromXml or SetLinkType can be given it through LinkingOnOffSV.
            CreateLinkingSVAndAdd();
        }

        public override void Dispose()
        {
            LinkControl.Dispose();
            base.Dispose();
        }

        private void CreateLinkingSVAndAdd()
        {
            StateVariable linkOnOffSV = _hqLinkServicePackage.HQLinkManager.FactoryNewLinkOnOffSVForLink(this as IHiQnetLinkObject, ON_OFF_SV_ID) as StateVariable;

            StateVariables.Add(linkOnOffSV);
        }

        public IDeviceStateVariable LinkingOnOffSV
        {
            get
            {
                // Returns null when no state variable with id 0 is in the collection.
                if (StateVariables.Contains(ON_OFF_SV_ID))
                {
                    return StateVariables[ON_OFF_SV_ID];
                }
                return null;
            }
        }

        /// <summary>
        /// Builds an Obj element whose H child carries this object's address, the VD and the node
        /// as lowercase hex (for example, address 26 is written as O="1a"). It then appends each
        /// state variable's device XML. If any state variable does not implement
        /// IGenerateRALRAREXDeviceXML, the whole result is null, so callers must handle null.
        /// </summary>
        public XElement GetDeviceFormattedXML()
        {
            XElement objElement = new XElement("Obj");

            XElement address = new XElement("H");
            address.SetAttributeValue("O", Address.ToString("x"));
            address.SetAttributeValue("V", IQAddress.vd.ToString("x"));
            address.SetAttributeValue("N", IQAddress.node.ToString("x"));
            objElement.Add(address);

            IGenerateRALRAREXDeviceXML sv;

            foreach (object child in StateVariables.Collection)
            {
                if ((sv = child as IGenerateRALRAREXDeviceXML) == null)
                {
                    return null;
                }

                objElement.Add(sv.GenerateDeviceXML());
            }

            return objElement;
        }

        public override void ToXml(System.Xml.XmlTextWriter w)
        {
            // The base data is written first and the link element follows, which is the order
            // FromXml reads.
            base.ToXml(w);

            XElement linkObjectElement = new XElement(XML_ELEMENT_NAME);

            linkObjectElement.Add(new XElement("Name", Name));

            linkObjectElement.Add(new XElement("SupportedHiQnetThingType", SupportedHQThingType));

            linkObjectElement.Add(new XElement("LinkControlType", LinkControl.LinkType));

            linkObjectElement.Add(new XElement("LinkController", LinkControl.ToXml()));

            linkObjectElement.WriteTo(w);
        }

        public override void FromXml(System.Xml.XmlTextReader r)
        {
            base.FromXml(r);

           // Moves the reader from the end of the base data to the next node, which should be the
           // LinkModel element.
           r.Read();

           if (r.Name == XML_ELEMENT_NAME)
           {
               var xEle = XElement.ReadFrom(r) as XElement;

               // Name is set before SupportedHQThingType, so a saved name no longer equals the
               // placeholder and survives the setter's default naming.
               Name = xEle.Element("Name").Value;

               // Venues from version 16 on store the thing type; older venues do not, and their
               // links are read as state-variable links.
               if (VenueFileHeader.loadingVersion >= 16.0f)
               {
                   SupportedHQThingType = (HiQnetThingType)Enum.Parse(typeof(HiQnetThingType), xEle.Element("SupportedHiQnetThingType").Value);
               }
               else
               {
                    SupportedHQThingType = HiQnetThingType.STATE_VARIABLE;
               }

               Enum linkType;
               // State-variable links and object links use different enums for the controller
               // type, so the stored text is parsed with the enum that matches the thing type; any
               // other type is logged and falls back to ONEWAY.
               switch (SupportedHQThingType)
               {
                   case HiQnetThingType.STATE_VARIABLE:
                        linkType = (StateVariableLinkTypes)Enum.Parse(typeof(StateVariableLinkTypes), xEle.Element("LinkControlType").Value);
                       break;
                   case HiQnetThingType.OBJECT:
                        linkType = (ObjectLinkTypes)Enum.Parse(typeof(ObjectLinkTypes), xEle.Element("LinkControlType").Value);
                       break;
                   default:
                       TelnetLog.Fail("Could not parse the controller type");
                       linkType = StateVariableLinkTypes.ONEWAY;
                       break;
               }

               // The controller is created first, and any saved controller state is then applied
               // to it.
               LinkControl = _hqLinkServicePackage.HQLinkManager.FactoryNewLinkController(linkType, this);

               var controlElement = xEle.Element("LinkController");

               // When no LinkController element is present, the controller keeps its factory state
               // and its OnOffStateVariable is not assigned here.
               if (controlElement != null)
               {
                   (LinkControl as ILinqXml).FromXml((controlElement));

                   LinkControl.OnOffStateVariable = LinkingOnOffSV;
               }          
            }
            else
            {
                TelnetLog.Fail("Could not read link from Xml");
            }
        }

        public ILinkController LinkControl
        {
            get
            {
                return _controller;
            }

            // Settable only from this class or a subclass; a null value throws
            // ArgumentNullException, so a set controller is never replaced by null.
            protected set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("LinkControl setter");
                }
                _controller = value;
            }
        }

        /// <summary>
        /// Only state-variable links can be converted, and a LOGIC link that already holds any
        /// ILogicSV cannot. For example, an object link gives false, and so does a LOGIC link
        /// containing one ILogicSV.
        /// </summary>
        public bool CanConvertLink
        {
            get
            {
                if (SupportedHQThingType != HiQnetThingType.STATE_VARIABLE)
                {
                    return false;
                }

                if (LinkControl.LinkType.Equals(StateVariableLinkTypes.LOGIC) && LinkControl.GetHQThings().OfType<ILogicSV>().Any())
                {
                    return false;
                }

                return true;
            }
        }

        public bool CanAcceptHQThings(IEnumerable<IHiQnetThing> hqThings)
        {
            // An empty set or a set with any null entry is refused before the controller is asked.
            if (LinkControl == null || !hqThings.Any() || hqThings.Any(x => x == null))
            {
                return false;
            }

            return LinkControl.CanAttachHQThings(hqThings);
        }

        public IEnumerable<IHiQnetThing> HQThingsInLink
        {
            get
            {
                return LinkControl.GetHQThings();
            }
        }

        public void WriteDeviceConfigXML(ref XElement linksElement)
        {
            LinkControl.WriteDeviceConfigXML(ref linksElement);
        }

        /// <summary>
        /// Keeps the link's members across the type change. It detaches them from the old
        /// controller before disposing it, builds the new controller, gives it the on/off state
        /// variable, and then reattaches the same things. With no current controller, the new one
        /// starts empty.
        /// </summary>
        public void SetLinkType(Enum newType)
        {
            List<IHiQnetThing> linkedHQThings = new List<IHiQnetThing>();

            if (LinkControl != null)
            {
                linkedHQThings = LinkControl.GetHQThings().ToList();

                LinkControl.DetachHQThings(linkedHQThings);

                LinkControl.Dispose();
            }

            LinkControl = _hqLinkServicePackage.HQLinkManager.FactoryNewLinkController(newType, this);

            LinkControl.OnOffStateVariable = LinkingOnOffSV;

            LinkControl.AttachHQThings(linkedHQThings);
        }

        /// <summary>
        /// Changes Address directly; the host-change command handles the moves between VDs itself.
        /// </summary>
        public void SetAddressWithoutNotificationOrVDCorrection(UInt32 newAddress)
        {
            Address = newAddress;
        }

        public void UndoableChangeHost(IVenueElementKey newVDKey)
        {
            // The current parent's key is captured so the command can move the link back.
            Caretaker.Instance.ExecuteAdd(new HiQnetLinkingUndoChangeHost(Key, Parent.Key, newVDKey, _hqLinkServicePackage));
        }

        public void UndoableChangeLinkType(StateVariableLinkTypes newLinkType)
        {
            // When CanConvertLink is false, the request is dropped with no command and no log.
            if (CanConvertLink)
            {
                Caretaker.Instance.ExecuteAdd(new HiQnetLinkingUndoChangeType(Key, LinkControl.LinkType, newLinkType, _hqLinkServicePackage));
            }
        }

        public void UndoableAttachHQThings(IEnumerable<IVenueElementKey> stateVariableKeys)
        {
            Caretaker.Instance.ExecuteAdd(new HiQnetLinkingUndoAttachHiQnetThing(Key, stateVariableKeys, _hqLinkServicePackage));
        }

		public void UndoableDetachHQThings(IEnumerable<IVenueElementKey> hqThingKeys)
		{
		    // When called off the synchronizer's thread, the work is posted with BeginInvoke and
		    // the method returns at once, so the command may not have run when the call returns.
		    if (_synchronizer.InvokeRequired)
		    {
		        _synchronizer.BeginInvoke(new Action<IEnumerable<IVenueElementKey>>(MarshalledDetachHQThings), new object[] { hqThingKeys });
		        return;
		    }
            MarshalledDetachHQThings(hqThingKeys);
		}

	    private void MarshalledDetachHQThings(IEnumerable<IVenueElementKey> hqThingKeys)
	    {
            // For state-variable links, every key must resolve to a state variable, and the link's
            // current things together with these must not include multiple sensor state variables.
            // If either check fails, it logs and issues no command.
            if (SupportedHQThingType == HiQnetThingType.STATE_VARIABLE)
			{
				var linkableStateVariables = hqThingKeys.Select(x => _hqLinkServicePackage.HQStateVariableManager.FindStateVariableByKey(x));
				if (linkableStateVariables.Any(x => x == null))
				{
					TelnetLog.Fail("Tried to attach non-state variables to state variable thing link");
					return;
				}

				if (LinkItemHelpers.AreMultipleSensorSVsPresent(HQThingsInLink.Union<IHiQnetThing>(linkableStateVariables).Cast<IDeviceStateVariable>()))
				{
					TelnetLog.Fail("Tried to add multiple sensor SVs to a link");
					return;
				}
			}

			// A command is issued only for a non-null, non-empty key set.
			if (hqThingKeys != null && hqThingKeys.Any())
			{
				Caretaker.Instance.ExecuteAdd(new HiQnetLinkingUndoDetachHiQnetThing(Key, hqThingKeys, _hqLinkServicePackage));    
			}
	    }

	    public void UndoableRenameLink(string newName)
        {
            Caretaker.Instance.ExecuteAdd(new HiQnetLinkingUndoObjectChangeName(Key, Name, newName, _hqLinkServicePackage));
        }

        public HiQnetThingType SupportedHQThingType
        {
            get
            {
                // Logs while the type is unset but still returns UNKNOWN.
                if (_supportedHQThingType == HiQnetThingType.UNKNOWN)
                {
                    TelnetLog.Fail("The supported thing type has not yet been set");
                }

                return _supportedHQThingType;
            }

            set
            {
                // Any assignment after the first is logged and ignored.
                if (_supportedHQThingType != HiQnetThingType.UNKNOWN)
                {
                    TelnetLog.Fail("The supported thing type has already been set");
                    return;
                }

                _supportedHQThingType = value;

                if (Name.Equals(UNINITIALIZED_LINK_NAME))
                {
                    // A link still carrying the placeholder name is renamed to "New parameter
                    // link" or "New object link"; any other type is logged and the name is left as
                    // it is.
                    switch (SupportedHQThingType)
                    {
                        case HiQnetThingType.STATE_VARIABLE:
                            Name = "New parameter link";
                            break;
                        case HiQnetThingType.OBJECT:
                            Name = "New object link";
                            break;
                        default:
                            TelnetLog.Fail("Unrecognized hiqnet thing type");
                            break;
                    }
                }
            }
        }

        [Browsable(false)]
        public IGuardMethodResults SlowlyGenerateCanSafeCutReport
        {
            // Always reports Unknown with a CutInProgress explanation, whatever the link's state;
            // Browsable(false) hides it from property grids.
            get
            {
                GuardMethodResults results = new GuardMethodResults(ResultConclusion.Unknown, new CutExplanation(CutExcuses.CutInProgress));
                return results;
            }
        }
    }
}
