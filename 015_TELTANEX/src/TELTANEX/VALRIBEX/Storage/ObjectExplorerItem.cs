using System;
using System.Linq;
using Explorer.ViewModels;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Utilities;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Explorer item for a HiQnet object (a virtual device or an object in it). Its children (its
    /// objects and state variables) are built when it is made; a device's items come from its
    /// virtual devices, an object's from the folder that holds it.
    /// </summary>
    public class ObjectExplorerItem : ExplorerItemViewModel<IVenueElementKey, ISVParent>, IObjectExplorerItem, IDisposable
    {
        protected readonly IObjectExplorerItemData _data;
        protected readonly IHaveSessionChangedEvent _sessionChanged;
        protected readonly IWindowGovernor _windowGovernor;
        protected readonly IPreferences _preferences;
        protected readonly IStateMachine _stateMachine;
        protected IDeviceWindowHelper _deviceWindowHelper;

        /// <summary>
        /// Opens the surface screens the items show; the device items hand it on.
        /// </summary>
        public static IWpfDeviceScreenManager WPFDeviceScreenManager { get; set; }

        public ObjectExplorerItem(IObjectExplorerItemData data, IDeviceExplorerItem parent, IWindowGovernor windowGovernor,
                                  IPreferences preferences, IStateMachine stateMachine)
            : this(data, parent, parent, windowGovernor, preferences, stateMachine, null)
        {
        }

        public ObjectExplorerItem(IObjectExplorerItemData data, IDeviceExplorerItem parent, IWindowGovernor windowGovernor,
                                  IPreferences preferences, IStateMachine stateMachine, IDeviceWindowHelper deviceWindowHelper)
            : this(data, parent, parent, windowGovernor, preferences, stateMachine, deviceWindowHelper)
        {
        }

        public ObjectExplorerItem(IObjectExplorerItemData data, ObjectExplorerItem parent, IHaveSessionChangedEvent sessionChanged,
                                  IWindowGovernor windowGovernor, IPreferences preferences, IStateMachine stateMachine)
            : this(data, parent, sessionChanged, windowGovernor, preferences, stateMachine, parent._deviceWindowHelper)
        {
        }

        public ObjectExplorerItem(IObjectExplorerItemData data, ITreeViewItem parent, IHaveSessionChangedEvent sessionChanged,
                                   IWindowGovernor windowGovernor, IPreferences preferences, IStateMachine stateMachine,
                                   IDeviceWindowHelper deviceWindowHelper)
            : base((ISVParent)data.Model, parent)
        {
            _data = data;
            _sessionChanged = sessionChanged;
            _windowGovernor = windowGovernor;
            _preferences = preferences;
            _stateMachine = stateMachine;
            _deviceWindowHelper = deviceWindowHelper;
            Populate();
        }

        /// <summary>
        /// True while the object's node is online.
        /// </summary>
        public bool HasDeviceAccess
        {
            get
            {
                var node = _model.INode as Node;
                return node != null && node.Online;
            }
        }

        public IQNetAddress ObjectAddress
        {
            get { return _model.IQAddress; }
        }

        /// <summary>
        /// The object's name; one without a name (a node manager, say) shows its HiQnet address.
        /// </summary>
        public override string DisplayName
        {
            get { return _model.ToString(); }
            set
            {
                if (CanEditName)
                {
                    _model.Name = value;
                    NotifyOfPropertyChange(() => DisplayName);
                }
            }
        }

        /// <summary>
        /// Items that say so are shown only when a child passes the filter.
        /// </summary>
        protected virtual bool CheckForFilteredChildren
        {
            get { return false; }
        }

        /// <summary>
        /// Shown unless objects are filtered, then only with a child that passes.
        /// </summary>
        public override bool IsFiltered(ExplorerFilter filter)
        {
            return CheckForFilteredChildren ? AnyChildrenFilteredContainer(filter) : AnyChildrenFilteredDeviceOrObject(filter);
        }

        /// <summary>
        /// Builds the children again from the model: its objects, then its state variables in ID
        /// order (a function object's as function state variable items).
        /// </summary>
        public virtual void Populate()
        {
            DisposeChildren();
            var obj = _model as Object;
            if (obj != null)
            {
                AddChildObjects(obj);
                foreach (StateVariable sv in obj.StateVariables.IDOrderedCollection)
                {
                    var fsv = sv as FunctionStateVariable;
                    if (fsv != null)
                    {
                        fsv.MakeExplorerItem(this, _windowGovernor, _preferences, _stateMachine);
                    }
                    else
                    {
                        Children.Add(new StateVariableExplorerItem(sv, this, _windowGovernor, _preferences, _stateMachine));
                    }
                }
            }
        }

        /// <summary>
        /// One item per child object, in address order.
        /// </summary>
        protected virtual void AddChildObjects(Object obj)
        {
            foreach (Object o in obj.Objects.AddressOrderedCollection)
            {
                Children.Add(new ObjectExplorerItem(new ObjectExplorerItemData(o), this, _sessionChanged, _windowGovernor, _preferences, _stateMachine));
            }
        }

        protected override IVenueElementKey CreateUniqueId()
        {
            return _model.Key;
        }

        public virtual void Dispose()
        {
            DisposeChildren();
        }

        private void DisposeChildren()
        {
            foreach (var child in Children.OfType<IDisposable>().ToList())
            {
                child.Dispose();
            }

            Children.Clear();
        }
    }
}
