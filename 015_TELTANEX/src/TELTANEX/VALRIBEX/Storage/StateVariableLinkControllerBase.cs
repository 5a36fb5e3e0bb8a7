/*
 * Maintains links that are driven by individual state variables. For each attached variable,
 * AttachHQThings and DetachHQThings switch on or off its value, removal and address events through
 * SetSVSubscriptions. FromXml attaches the variables it can find and tracks the rest in
 * _pendingSVKeys until they are added or Dispose runs. WriteDeviceConfigXML emits a Link element
 * carrying the link type, the on/off variable's handle and one Control per attached variable.
 * ExactLinkController keeps its own list of attached variables and copies any settable change into
 * all of the others.
 */
using Foundation;
using Foundation.Enumerations;
using Foundation.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage {
  /// <summary>
  /// Base class for StateVariable controlled links.
  /// </summary>
  public abstract class StateVariableLinkControllerBase : LinkControllerBase {
    /// <summary>
    /// Element name shared by ToXml and FromXml.
    /// </summary>
    private const string XML_ELEMENT_NAME = "StateVariableLinkControllerBase";
    /// <summary>
    /// These values reach the device configuration as the Link "Type" attribute through
    /// RALRAREXLinkType.
    /// </summary>
    protected const ushort RALRAREX_RADIO_LINK_CONTROL_TYPE = 0;
    protected const ushort RALRAREX_RADIO_OFF_LINK_CONTROL_TYPE = 1;
    protected const ushort RALRAREX_EXACT_LINK_CONTROL_TYPE = 2;
    protected const ushort RALRAREX_SOFT_LINK_CONTROL_TYPE = 4;
    /// <summary>
    /// SV keys whose SV-added notification this controller is still waiting for.
    /// </summary>
    private List<IVenueElementKey> _pendingSVKeys = new List<IVenueElementKey>();
    #region Public API

    public StateVariableLinkControllerBase(IHiQnetLinkObject linkModel,
                                           IHiQnetLinkServicePackage hqLinkServicePackage,
                                           IStateMachine stateMachine, IDiscoveryManager discoveryManager)
      : base(linkModel, hqLinkServicePackage, stateMachine, discoveryManager) {
    }

    /// <summary>
    /// The link manager registration is made only for items that are StateVariable instances; any
    /// other item is reported and skipped.
    /// </summary>
    public override void AttachHQThings(IEnumerable<IHiQnetThing> hqThings) {
      foreach (var thing in hqThings) {
        var sv = thing as StateVariable;
        if (sv != null) {
          SetSVSubscriptions(sv, true);
          _hqServicePackage.HQLinkManager.RegisterAttachedHQThing(thing.Key, _linkModel.Key);
        }
        else {
          TelnetLog.Fail("Could not attach sv to controller");
        }
      }
    }

    public override void DetachHQThings(IEnumerable<IHiQnetThing> hqThings) {
      foreach (var thing in hqThings) {
        var sv = thing as StateVariable;
        if (sv != null) {
          SetSVSubscriptions(sv, false);
          _hqServicePackage.HQLinkManager.UnregisterAttachedHQThing(sv.Key);
        }
        else {
          TelnetLog.Fail("Could not detach sv from controller");
        }
      }
    }

    /// <summary>
    /// Requires the parent to be an ISVObject whose INode is a Node; otherwise only a failure is
    /// reported and no handler is attached. Unlike the object controller, no record is kept here,
    /// so attaching the same variable twice adds its handlers twice.
    /// </summary>
    protected void SetSVSubscriptions(StateVariable sv, bool subscribe) {
      var node = ((ISVObject)sv.Parent).INode as Node;
      if (node != null) {
        if (subscribe) {
          _hqServicePackage.HQObjectManager.SubscribeForHiQnetObjectAddressChanged(sv.Parent.Key, AttachedSVsHQObjectAddressChanged);
          node.NodeAddressChanged += AttachedSVsNodeAddressChanged;
          sv.SvChanged += OnAttachedSVChanged;
          _hqServicePackage.HQStateVariableManager.SubscribeForHiQnetStateVariableRemoving(sv.Key, OnAttachedHQThingDeleting);
        }
        else {
          _hqServicePackage.HQObjectManager.UnSubscribeFromHiQNetObjectAddressChanged(sv.Parent.Key, AttachedSVsHQObjectAddressChanged);
          node.NodeAddressChanged -= AttachedSVsNodeAddressChanged;
          sv.SvChanged -= OnAttachedSVChanged;
          _hqServicePackage.HQStateVariableManager.UnSubscribeFromHiQNetStateVariableRemoving(sv.Key, OnAttachedHQThingDeleting);
        }
      }
      else {
        TelnetLog.Fail("Count not set sv subscriptions. This can lead to memory leaks or the link not working");
      }
    }

    protected void AttachedSVsNodeAddressChanged(Node node) {
      NotifyOwningVirtualDeviceOfCompileChange("linking attached sv's node address changed");
    }

    protected void AttachedSVsHQObjectAddressChanged(IVenueElementKey objectKey) {
      NotifyOwningVirtualDeviceOfCompileChange("linking attached sv's object address changed");
    }

    /// <summary>
    /// The Link element is added to linksElement first and filled in afterwards. OnOffStateVariable
    /// must be a StateVariable, because the result of the cast is used directly.
    /// </summary>
    public override void WriteDeviceConfigXML(ref XElement linksElement) {
      var linkElement = new XElement("Link");
      linksElement.Add(linkElement);
      linkElement.Add(new XAttribute("Type", RALRAREXLinkType));
      var onOffSv = OnOffStateVariable as StateVariable;
      linkElement.Add(onOffSv.SVHandleXML());
      // Every attached thing must be a StateVariable here, because Cast throws on anything else.
      foreach (var sv in GetHQThings().Cast<StateVariable>()) {
        linkElement.Add(sv.SVControlXML());
      }
    }

    public override bool CanAttachHQThings(IEnumerable<IHiQnetThing> candidateHQThingsForAttachment) {
      return LinkItemHelpers.CanAttachSVs(candidateHQThingsForAttachment, _hqServicePackage.HQLinkManager,
        IsOwningDeviceContrioServer, this, null);
    }

    #endregion // Public API

    /// <summary>
    /// Writes SVCount followed by SVKey0 to SVKey(n-1), matching what FromXml reads.
    /// </summary>
    public override XElement ToXml() {
      var controllerElement = new XElement(XML_ELEMENT_NAME);
      var hqThings = GetHQThings().ToList();
      controllerElement.Add(new XElement("SVCount", hqThings.Count()));
      for (int i = 0; i < hqThings.Count(); i++) {
        var sv = hqThings.ElementAt(i);
        controllerElement.Add(new XElement(string.Format("SVKey{0}", i), sv.Key.ToXml()));
      }

      return controllerElement;
    }

    public override void FromXml(XElement controllerXml) {
      var controllerElem = controllerXml.Element(XML_ELEMENT_NAME);
      if (controllerElem != null) {
        // SVCount must be present and numeric; otherwise int.Parse or the Value read throws before
        // anything is attached.
        var svCount = int.Parse(controllerElem.Element("SVCount").Value);
        var factory = ServiceLocator.Instance.GetService<IVenueElementKeyFactory>();
        var svs = new List<IDeviceStateVariable>();
        for (int i = 0; i < svCount; i++) {
          IDeviceStateVariable sv = null;
          var svKey = factory.MakeKeyFromXml(controllerElem.Element(string.Format("SVKey{0}", i)).Descendants().First());
          sv = _hqServicePackage.HQStateVariableManager.FindStateVariableByKey(svKey);
          if (sv != null) {
            svs.Add(sv);
          }
          else {
            // The object is not loaded yet or the server has not sent it to the controller yet. subscribe for updates.
            _hqServicePackage.HQStateVariableManager.SubscribeForHiQnetStateVariableAdded(svKey, OnPendingAttachedSVAdded);
            _pendingSVKeys.Add(svKey);
          }
        }

        AttachHQThings(svs);
      }
      else if(VenueFileHeader.loadingVersion >= 16.0f) {
        TelnetLog.Fail("Could not read LinkController xml");
      }
    }

    /// <summary>
    /// Runs once per pending key: it unsubscribes and forgets the key first, then attaches the
    /// variable if the manager now finds it.
    /// </summary>
    private void OnPendingAttachedSVAdded(IVenueElementKey svKey) {
      _hqServicePackage.HQStateVariableManager.UnSubscribeFromHiQNetStateVariableAdded(svKey, OnPendingAttachedSVAdded);
      _pendingSVKeys.Remove(svKey);
      IDeviceStateVariable sv = _hqServicePackage.HQStateVariableManager.FindStateVariableByKey(svKey);
      if (sv != null) {
        AttachHQThings(new List<IDeviceStateVariable>{ sv });
      }
      else {
        TelnetLog.Fail("Could not find attached SV during link deserialization");
      }
    }

    protected abstract void OnAttachedSVChanged(object Sender, StateVariable sv, eSvChangeType type);

    /// <summary>
    /// Returns true only in server mode, when the changed variable is not a sensor and some
    /// variable in svList is a sensor whose value parses as an int. That value is returned in
    /// oldValue; for example, with a sensor at 5 it yields true and oldValue 5.
    /// </summary>
    protected virtual bool HasLinkedSensorInServerMode(StateVariable sv, List<StateVariable> svList, out int oldValue) {
      oldValue = 0;

      if (ApplicationState.IsServer && !sv.IsSensor) {
        var linkedSensor = svList.FirstOrDefault(d => d.IsSensor);
        if (linkedSensor != null && int.TryParse(linkedSensor.Value.ToString(), out oldValue)) {
          return true;
        }
      }

      return false;
    }

    private string SVInfo(StateVariable sv) {
      return sv.Parent.Name + "\\" + sv.Name;
    }

    /// <summary>
    /// Copying a variable onto itself is skipped. Values going between int and uint go through
    /// IntConversion; every other pair is assigned as is.
    /// </summary>
    protected void CopySVValue(StateVariable from, StateVariable to) {
      if (from == to) {
        return;
      }
      if (from.Value.GetType() == typeof(int) && to.Value.GetType() == typeof(uint)) {
        to.Value = IntConversion.ToUInt32((int)from.Value);
      }
      else if (from.Value.GetType() == typeof(uint) && to.Value.GetType() == typeof(int)) {
        to.Value = IntConversion.ToInt32((uint)from.Value);
      }
      else {
        to.Value = from.Value;
      }

      if (TelnetLog.Logging(TelnetLogCategory.LINKING)) {
        TelnetLog.Log(TelnetLogCategory.LINKING, "LINK " + SVInfo(from) + " tp " + SVInfo(to) + " value " + to.Value.ToString());
      }

      // The notification is fired with this controller as the sender, so an Exact link's
      // OnAttachedSVChanged ignores the resulting change instead of propagating it again.
      to.FireChangeNotification(this, eSvChangeType.USER);

    }

    /// <summary>
    /// An empty set is rejected; otherwise every item must be a StateVariable-type thing.
    /// </summary>
    public override bool HQThingsAreAppropriateForControlType(IEnumerable<IHiQnetThing> hqThings) {
      return hqThings.Any() && hqThings.All(x => x.HiQnetThingType == HiQnetThingType.StateVariable);
    }

    public abstract override IEnumerable<IHiQnetThing> GetHQThings();

    /// <summary>
    /// Drops any SV-added subscriptions still pending from FromXml before base disposal.
    /// </summary>
    public override void Dispose() {
      foreach (var pendingKey in _pendingSVKeys) {
        _hqServicePackage.HQStateVariableManager.UnSubscribeFromHiQNetStateVariableAdded(pendingKey, OnPendingAttachedSVAdded);
      }

      _pendingSVKeys.Clear();
      base.Dispose();
    }

    protected abstract override void OnOffChanged(object Sender, StateVariable sv, eSvChangeType type);

    public abstract override ushort RALRAREXLinkType {
      get;
    }

    public abstract override Enum LinkType {
      get;
    }
  }

  #region ExactLinkController

  public sealed class ExactLinkController : StateVariableLinkControllerBase, IExactLinkController {
    /// <summary>
    /// Attached variables in attach order. Duplicates are kept if the same variable is attached
    /// twice.
    /// </summary>
    private List<StateVariable> _svList;
    public ExactLinkController(IHiQnetLinkObject linkModel, IHiQnetLinkServicePackage hqLinkServicePackage, IStateMachine stateMachine, IDiscoveryManager discoveryManager)
      : base(linkModel, hqLinkServicePackage, stateMachine, discoveryManager) {
      _svList = new List<StateVariable>();
    }

    public override IEnumerable<IHiQnetThing> GetHQThings() {
      return _svList;
    }

    /// <summary>
    /// Removes the variables from the local list first, then lets the base class unsubscribe and
    /// unregister them.
    /// </summary>
    public override void DetachHQThings(IEnumerable<IHiQnetThing> hqThings) {
      foreach (var thing in hqThings) {
        var sv = thing as StateVariable;
        if (sv != null) {
          _svList.Remove(sv);
        }
      }

      base.DetachHQThings(hqThings);
    }

    public override ushort RALRAREXLinkType {
      get { return RALRAREX_EXACT_LINK_CONTROL_TYPE; }
    }

    /// <summary>
    /// Only StateVariable items go into the list, but every item is still passed to the base class,
    /// which reports the others.
    /// </summary>
    public override void AttachHQThings(IEnumerable<IHiQnetThing> hqThings) {
      var svs = hqThings.OfType<StateVariable>();
      _svList.AddRange(svs);
      base.AttachHQThings(hqThings);
    }

    protected override void OnAttachedSVChanged(object Sender, StateVariable sv, eSvChangeType type) {
      // Ignores LINK changes, changes this controller caused itself, changes while linking is
      // suspended or ShouldIngoreLink holds, changes while the on/off variable's UnitValue is 0,
      // and changes to suspended variables.
      if (type == eSvChangeType.LINK || Sender == this ||  LinkingSuspended() || ShouldIngoreLink() || OnOffStateVariable.UnitValue == 0.0 || IsStateVariableSuspended(sv)) {
        return;
      }

      int oldValue = 0;
      // In server mode a linked sensor wins: the changed variable is set back to the sensor's
      // value and nothing is propagated.
      if (this.HasLinkedSensorInServerMode(sv, _svList, out oldValue)) {
        sv.SetValue(this, oldValue);
        return;
      }

      // Iterates over a copy so that handlers run by the copies cannot change the list being
      // walked; CopySVValue skips the source itself.
      var svList = new List<StateVariable>(_svList);
      svList.ForEach(sv3 => {
        this.CopySVValue(sv, sv3);
      });
    }

    protected override void OnOffChanged(object Sender, StateVariable sv, eSvChangeType type) {
    }

    public override void Dispose() {
      // Passes a copy because DetachHQThings removes entries from _svList while looping.
      DetachHQThings(_svList.ToList());
      _svList.Clear();
      base.Dispose();
    }

    public override string ToString() {
      return "Exact Link";
    }
    
    public override Enum LinkType {
      get { return StateVariableLinkTypes.Exact; }
    }
  }
  #endregion

}
