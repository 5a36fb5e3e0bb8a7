/*
 * Maintains links that are driven by whole objects. Each attached object's own events are
 * subscribed, and so is every settable state variable under it, so subclasses receive
 * OnAttachedObjectSVChanged whenever one of those values changes. AttachHQThings and
 * DetachHQThings switch these subscriptions on or off through SetObjectSubscriptions, which also
 * covers the object's current state variables and follows later ones through SVAdded and
 * SVRemoved. FromXml attaches the objects it can already find and waits on object-added
 * notifications for the rest. Dispose undoes everything recorded in _subscribedStateVariables and
 * _pendingObjectKeys.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage {
  /// <summary>
  /// Base class for Object controlled links.
  /// </summary>
  public abstract class ObjectLinkControllerBase : LinkControllerBase {
    /// <summary>
    /// Element name written by ToXml and looked up by FromXml, so the two must stay identical.
    /// </summary>
    private const string XML_ELEMENT_NAME = "ObjectLinkControllerBase";

    /// <summary>
    /// State variables that currently carry the OnAttachedObjectSVChanged handler, grouped under
    /// their parent object's key; a pair is present exactly while its handler is attached, which
    /// lets duplicate subscriptions be refused and lets Dispose remove every handler.
    /// </summary>
    private MultiValueDictionary<IVenueElementKey, StateVariable> _subscribedStateVariables;

    /// <summary>
    /// Object keys whose object-added notification this controller is still waiting for.
    /// </summary>
    private List<IVenueElementKey> _pendingObjectKeys = new List<IVenueElementKey>();

    #region Public API

    public ObjectLinkControllerBase(IHiQnetLinkObject linkModel,
                                    IHiQnetLinkServicePackage hqLinkServicePackage,
                                    IStateMachine stateMachine, IDiscoveryManager discoveryManager)
      : base(linkModel, hqLinkServicePackage, stateMachine, discoveryManager) {
      _subscribedStateVariables = new MultiValueDictionary<IVenueElementKey, StateVariable>();
    }

    /// <summary>
    /// Object links can't be written to device configuration. Callers must not request a RALRAREX type
    /// or config XML from them.
    /// </summary>
    public override ushort RALRAREXLinkType {
      get { throw new System.NotSupportedException("Object links are not RALRAREX compatible"); }
    }

    /// <summary>
    /// Throws on every call, like RALRAREXLinkType, so nothing is ever added to linksElement.
    /// </summary>
    public override void WriteDeviceConfigXML(ref XElement linksElement) {
      throw new System.NotSupportedException("Object links are not RALRAREX compatible");
    }

    #endregion // Public API

    /// <summary>
    /// Writes ObjectCount followed by ObjectKey0 to ObjectKey(n-1), each wrapping one key's XML;
    /// for two attached objects that gives ObjectCount 2, ObjectKey0 and ObjectKey1, the layout
    /// FromXml reads back.
    /// </summary>
    public override XElement ToXml() {
      var controllerElement = new XElement(XML_ELEMENT_NAME);
      // GetHQThings is materialized once so the count and the indexed reads below see the same
      // snapshot.
      var hqThings = GetHQThings().ToList();
      controllerElement.Add(new XElement("ObjectCount", hqThings.Count()));
      for (int i = 0; i < hqThings.Count(); i++) {
        var sv = hqThings.ElementAt(i);
        controllerElement.Add(new XElement(string.Format("ObjectKey{0}", i), sv.Key.ToXml()));
      }

      return controllerElement;
    }

    /// <summary>
    /// A missing controller element is ignored silently, so the link simply starts with nothing
    /// attached.
    /// </summary>
    public override void FromXml(XElement controllerXml) {
      var controllerElem = controllerXml.Element(XML_ELEMENT_NAME);
      if (controllerElem != null) {
        // ObjectCount must be present and numeric; otherwise the Value read or int.Parse throws
        // and nothing is attached.
        var svCount = int.Parse(controllerElem.Element("ObjectCount").Value);
        var factory = ServiceLocator.Instance.GetService<IVenueElementKeyFactory>();
        var objects = new List<IHiQnetThing>();
        for (int i = 0; i < svCount; i++) {
          IHiQnetThing hqObject = null;
          // Each ObjectKeyN element holds the key XML written by ToXml, so its first descendant is
          // handed to the key factory.
          var objectKey = factory.MakeKeyFromXml(controllerElem.Element(string.Format("ObjectKey{0}", i)).Descendants().First());
          // Objects found now are attached together after the loop; a key that is not found yet is
          // remembered and attached later by OnPendingAttachedObjectAdded.
          hqObject = _hqServicePackage.HQObjectManager.FindObjectByKey(objectKey);
          if (hqObject != null) {
            objects.Add(hqObject);
          }
          else { 
            // The object is not loaded yet or the server has not sent it to the controller yet. subscribe for updates.
            _hqServicePackage.HQObjectManager.SubscribeForHiQnetObjectAdded(objectKey, OnPendingAttachedObjectAdded);
            _pendingObjectKeys.Add(objectKey);
          }
        }

        // Runs even when the list is empty, which is harmless because the attach loop then does
        // nothing.
        AttachHQThings(objects);
      }
    }

    /// <summary>
    /// Each pending key is handled only once: the handler unsubscribes itself and drops the key
    /// before attaching, so Dispose does not unsubscribe it a second time.
    /// </summary>
    private void OnPendingAttachedObjectAdded(IVenueElementKey objectKey) {
      _hqServicePackage.HQObjectManager.UnSubscribeFromHiQNetObjectAdded(objectKey, OnPendingAttachedObjectAdded);
      _pendingObjectKeys.Remove(objectKey);
      var hqObject = _hqServicePackage.HQObjectManager.FindObjectByKey(objectKey);
      if (hqObject != null) {
        AttachHQThings(new List<IHiQnetThing> { hqObject });
      }
      else {
        TelnetLog.Fail("Could not find attached object during link deserialization");
      }
    }

    /// <summary>
    /// An empty set is rejected; otherwise every item must be an Object-type thing.
    /// </summary>
    public override bool HQThingsAreAppropriateForControlType(IEnumerable<IHiQnetThing> hqThings) {
      return hqThings.Any() && hqThings.All(x => x.HiQnetThingType == HiQnetThingType.Object);
    }

    /// <summary>
    /// Items that are not Object instances are reported and skipped, and the remaining items are
    /// still attached.
    /// </summary>
    public override void AttachHQThings(IEnumerable<IHiQnetThing> hqThings) {
      foreach (var hqThing in hqThings) {
        var hqObject = hqThing as Object;
        if (hqObject != null) {
          SetObjectSubscriptions(hqObject, true);
          // Registers the thing's key against this link model's key with the link manager;
          // DetachHQThings undoes this by thing key alone.
          _hqServicePackage.HQLinkManager.RegisterAttachedHQThing(hqThing.Key, _linkModel.Key);
        }
        else {
          TelnetLog.Fail("Could not attach object to controller");
        }
      }
    }

    public override void DetachHQThings(IEnumerable<IHiQnetThing> hqThings) {
      foreach (var hqThing in hqThings) {
        var hqObject = hqThing as Object;
        if (hqObject != null) {
          SetObjectSubscriptions(hqObject, false);
          _hqServicePackage.HQLinkManager.UnregisterAttachedHQThing(hqThing.Key);
        }
        else {
          TelnetLog.Fail("Could not detach object from controller");
        }
      }
    }

    public override bool CanAttachHQThings(IEnumerable<IHiQnetThing> candidateHQThingsForAttachment) {
      return LinkItemHelpers.CanAttachObjects(candidateHQThingsForAttachment, _hqServicePackage.HQLinkManager, this);
    }

    /// <summary>
    /// Does nothing but report a failure when the object's INode is not a Node, so no events and no
    /// state variables get subscribed in that case.
    /// </summary>
    protected void SetObjectSubscriptions(Object hqObject, bool subscribe) {
      var node = hqObject.INode as Node;
      if (node != null) {
        if (subscribe) {
          _hqServicePackage.HQObjectManager.SubscribeForHiQnetObjectAddressChanged(hqObject.Key, AttachedObjectsAddressChanged);
          _hqServicePackage.HQObjectManager.SubscribeForHiQnetObjectRemoving(hqObject.Key, OnAttachedHQThingDeleting);
          node.NodeAddressChanged += AttachedObjectsNodeAddressChanged;
          // SVAdded and SVRemoved keep the handler set in step with state variables that appear or
          // disappear after attaching.
          hqObject.StateVariables.SVAdded += OnAttachedObjectSVAdded;
          hqObject.StateVariables.SVRemoved += OnAttachedObjectSVRemoved;
        }
        else {
          _hqServicePackage.HQObjectManager.UnSubscribeFromHiQNetObjectAddressChanged(hqObject.Key, AttachedObjectsAddressChanged);
          _hqServicePackage.HQObjectManager.UnSubscribeFromHiQNetObjectRemoving(hqObject.Key, OnAttachedHQThingDeleting);
          node.NodeAddressChanged -= AttachedObjectsNodeAddressChanged;
          hqObject.StateVariables.SVAdded -= OnAttachedObjectSVAdded;
          hqObject.StateVariables.SVRemoved -= OnAttachedObjectSVRemoved;
        }

        // Covers the state variables that already exist. On unsubscribe the same walk removes
        // their handlers, but only for those recorded in _subscribedStateVariables.
        foreach (var sv in hqObject.StateVariables.Collection.OfType<StateVariable>()) {
          SetStateVariableSubscriptions(sv, subscribe);
        }
      }
      else {
        TelnetLog.Fail("Count not set object subscriptions. This can lead to memory leaks or the link not working");
      }
    }

    /// <summary>
    /// On subscribe, sensors, read-only and developer-only state variables are skipped. Because
    /// they are never recorded, the unsubscribe branch finds nothing to remove for them.
    /// </summary>
    protected void SetStateVariableSubscriptions(StateVariable stateVariable, bool subscribe) {
      if (subscribe) {
        if (stateVariable.IsSensor || stateVariable.IsReadOnly || stateVariable.IsDeveloperOnly) {
          // We only want to follow settable controls, so ignore any read only svs
          return;
        }

        // Recording the pair alongside the handler stops a second attach of the same state
        // variable from adding a duplicate handler; such an attempt is reported instead.
        if (!_subscribedStateVariables.ContainsValue(stateVariable.Parent.Key, stateVariable)) {
          stateVariable.SvChanged += OnAttachedObjectSVChanged;
          _subscribedStateVariables.Add(stateVariable.Parent.Key, stateVariable);
        }
        else {
          TelnetLog.Fail("Tried to subscribe to an object's sv multiple times");
        }
      }
      else {
        // Unsubscribing a state variable that is not recorded is a quiet no-op.
        if (_subscribedStateVariables.ContainsValue(stateVariable.Parent.Key, stateVariable)) {
          stateVariable.SvChanged -= OnAttachedObjectSVChanged;
          _subscribedStateVariables.RemoveValue(stateVariable.Parent.Key, stateVariable);
        }
      }
    }

    protected void OnAttachedObjectSVAdded(StateVariable sv) {
        SetStateVariableSubscriptions(sv, true);
    }

    protected void OnAttachedObjectSVRemoved(StateVariable sv) {
        SetStateVariableSubscriptions(sv, false);
    }

    /// <summary>
    /// A change of the attached object's node address, or of its own address, is passed to the
    /// owning virtual device as a compile change with a reason string.
    /// </summary>
    protected void AttachedObjectsNodeAddressChanged(Node node) {
      NotifyOwningVirtualDeviceOfCompileChange("linking attached object's node address changed");
    }

    protected void AttachedObjectsAddressChanged(IVenueElementKey objectKey) {
      NotifyOwningVirtualDeviceOfCompileChange("linking attached object's address changed");
    }

    protected abstract void OnAttachedObjectSVChanged(object Sender, StateVariable sv, eSvChangeType type);

    /// <summary>
    /// The dictionary and each value list are copied before the loop because
    /// SetStateVariableSubscriptions removes entries while the loop runs.
    /// </summary>
    public override void Dispose() {
      var keysCopy = _subscribedStateVariables.ToList();
      foreach (var entry in keysCopy) {
        var listCopy = entry.Value.ToList();
        foreach (var stateVar in listCopy) {
          SetStateVariableSubscriptions(stateVar, false);
        }
      }

      _subscribedStateVariables.Clear();
      // Object-added subscriptions still waiting from FromXml are dropped so
      // OnPendingAttachedObjectAdded cannot run after disposal.
      foreach (var pendingKey in _pendingObjectKeys) {
        _hqServicePackage.HQObjectManager.UnSubscribeFromHiQNetObjectAdded(pendingKey, OnPendingAttachedObjectAdded);
      }

      _pendingObjectKeys.Clear();
      base.Dispose();
    }

    protected abstract override void OnOffChanged(object Sender, StateVariable sv, eSvChangeType type);
    public abstract override System.Enum LinkType {
      get;
    }

    public abstract override IEnumerable<IHiQnetThing> GetHQThings();
  }
}
