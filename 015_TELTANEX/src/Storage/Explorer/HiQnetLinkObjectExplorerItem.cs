/*
 * Represents one HiQnet link as a tree item in the explorer and keeps the item's name, label, icon
 * and context menu in step with the link model it wraps. The constructor subscribes to the Online
 * and Offline workflow modes and to five link events keyed by ModelKey, and Dispose must be called
 * to undo exactly those subscriptions and to dispose the children. User actions such as rename,
 * type change, host move, delete and grouping are handed to the link manager or explorer manager
 * instead of changing the model here. The item only refreshes when the matching link event comes
 * back through OnLinkChanged. While the Online mode is active, dragging and most edits are
 * disabled, and the Change Link Type submenu depends on the attached things and on the current
 * link controller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Caliburn.Micro;
using Explorer;
using Explorer.ViewModels;
using Foundation;
using Foundation.Enumerations;
using Foundation.Interfaces;
using Utilities;
using Utilities.Extensions;

namespace Storage.Explorer
{
    public class HiQnetLinkObjectExplorerItem
        : HiQnetLinkBaseExplorerItem
            <IHiQnetLinkObject>,
            IHiQnetLinkObjectExplorerItem,
            IDontKeyOffMyModelExplorerItem
    {
        /// <summary>
        /// Static, so every link item shares one cache; IconBrush indexes it by either a
        /// StateVariableLinkTypes or an ObjectLinkTypes value.
        /// </summary>
        protected static readonly LinkIconCache _brushLinkCache = new LinkIconCache();
        /// <summary>
        /// False until a LinkNameChanged event arrives or IsNameGettingEdited is set to false;
        /// while it is false, a selected item reports that its name is being edited.
        /// </summary>
        private bool _nameIsSet;
        private readonly IStateMachine _stateMachine;
        private readonly INodeAggregator _nodeAggregator;
        private readonly IWindowGovernor _windowGovernor;
        private readonly IHiQnetLinkServicePackage _hqLinkServicePackage;
        private readonly IHiQnetLinkExplorerItemManager _hqLinkExplorerManager;

        public HiQnetLinkObjectExplorerItem(IHiQnetLinkObject model,
                                            ILinkContainerExplorerItem parent,
                                            IVenueElementKey explorerItemKey,
                                            IHiQnetLinkServicePackage hqLinkServicePackage,
                                            IHiQnetLinkExplorerItemManager hqLinkExplorerManager,
                                            INodeAggregator nodeAggregator,
                                            IWindowGovernor windowGovernor,
                                            IStateMachine stateMachine)
            : base(model, parent, explorerItemKey)
        {
            _hqLinkExplorerManager = hqLinkExplorerManager;
            _stateMachine = stateMachine;
            _nodeAggregator = nodeAggregator;
            _windowGovernor = windowGovernor;

            _hqLinkServicePackage = hqLinkServicePackage;
            // Dispose unsubscribes this same pair of modes, so the two calls must stay matched.
            _stateMachine.Subscribe(this, MainWorkflow.Online);
            _stateMachine.Subscribe(this, MainWorkflow.Offline);

            // With this false, a newly built item reports IsNameGettingEdited as true as soon as
            // it becomes selected.
            _nameIsSet = false;

            // The name, type and host events all go to OnLinkChanged, which branches on the
            // message type.
            _hqLinkServicePackage.HQLinkEventService.SubscribeToLinkNameChanged(ModelKey, OnLinkChanged);
            _hqLinkServicePackage.HQLinkEventService.SubscribeToLinkTypeChanged(ModelKey, OnLinkChanged);
            _hqLinkServicePackage.HQLinkEventService.SubscribeToLinkChangedHost(ModelKey, OnLinkChanged);
            // Attach and detach both end in a menu refresh, because the Change Link Type options
            // depend on which things are in the link.
            _hqLinkServicePackage.HQLinkEventService.SubscribeToLinkHiQnetThingsAttached(ModelKey,
                                                                                         OnLinkSVsAttachmentChanged);
            _hqLinkServicePackage.HQLinkEventService.SubscribeToLinkHiQnetThingsDetached(ModelKey,
                                                                                         OnLinkSVsAttachmentChanged);
        }

        /// <summary>
        /// Mirrors the constructor one for one; without it the event service and state machine keep
        /// references to this item and keep calling its handlers.
        /// </summary>
        public void Dispose()
        {
            _hqLinkServicePackage.HQLinkEventService.UnsubscribeToLinkNameChanged(ModelKey, OnLinkChanged);
            _hqLinkServicePackage.HQLinkEventService.UnsubscribeToLinkTypeChanged(ModelKey, OnLinkChanged);
            _hqLinkServicePackage.HQLinkEventService.UnsubscribeToLinkChangedHost(ModelKey, OnLinkChanged);
            _hqLinkServicePackage.HQLinkEventService.UnsubscribeToLinkHiQnetThingsAttached(ModelKey,
                                                                                           OnLinkSVsAttachmentChanged);
            _hqLinkServicePackage.HQLinkEventService.UnsubscribeToLinkHiQnetThingsDetached(ModelKey,
                                                                                           OnLinkSVsAttachmentChanged);

            _stateMachine.Unsubscribe(this, MainWorkflow.Online);
            _stateMachine.Unsubscribe(this, MainWorkflow.Offline);

            // ToList takes a snapshot first, so a child that changes Children while being disposed
            // does not break the loop; the list is then cleared.
            foreach (var disposable in Children.OfType<IDisposable>().ToList())
            {
                disposable.Dispose();
            }

            Children.Clear();
        }

        /// <summary>
        /// Does not update this item directly; the icon, label and menu refresh when the
        /// LinkTypeChanged event reaches OnLinkChanged.
        /// </summary>
        public void ChangeToType(StateVariableLinkTypes newType)
        {
            _hqLinkServicePackage.HQLinkManager.ChangeLinkType(ModelKey, newType);
        }

        public override bool IsFiltered(ExplorerFilter filter)
        {
            const ExplorerFilter DeviceFilters = ExplorerFilter.DeviceLink;

            // Any filter with the DeviceLink bit set hides the link, whatever other bits it has; a
            // filter of 0 keeps it visible.
            if ((filter & DeviceFilters) != 0)
                // We have filtered out all devices - filter this too.
                return true;

            return false;
        }

        #region Properties

        #region Implementation - ExplorerItem<..>

        /// <summary>
        /// Returns the tree image unchanged, with no overlay added.
        /// </summary>
        protected override System.Drawing.Image GDIImageHook(System.Drawing.Image treeViewImage) => treeViewImage;

        #endregion

        #region Implementation - ITreeViewItem

        public override bool IsDragSource => !IsOnlineModeActive;

        public override bool HasContextMenu => true;

        #endregion

        #region Implementation - IDelete

        /// <summary>
        /// Is delete command available?
        /// </summary>
        public bool CanDelete => !IsOnlineModeActive;

        /// <summary>
        /// Deletes this link
        /// </summary>
        public void Delete()
        {
            // Acts on the explorer's whole current selection through the manager, not only on this
            // item.
            _hqLinkExplorerManager.PerformDeleteOnSelectedExplorerItems();
        }

        #endregion

        #region Implementation - IObjectExplorerItem

        public override bool CanEditName => !IsOnlineModeActive;

        /// <summary>
        /// Needs both the offline state and the model's own permission to convert.
        /// </summary>
        public bool CanChangeLinkType => (!IsOnlineModeActive) && _model.CanConvertLink;

        public bool CanMoveLink => !IsOnlineModeActive;

        public bool CanCreateFolder => !IsOnlineModeActive;

        public bool CanMoveToFolder => !IsOnlineModeActive;

        /// <summary>
        /// Setting true clears _nameIsSet and setting false sets it; because the getter also needs
        /// IsSelected, an unselected item never reports that it is editing.
        /// </summary>
        public override bool IsNameGettingEdited
        {
            get { return IsSelected && !_nameIsSet; }
            set { _nameIsSet = !value; }
        }

        #endregion

        #endregion

        #region Implementation - HiQnetLinkExplorerItem

        private void OnLinkSVsAttachmentChanged(HiQnetLinkAttachedHiQnetThingsChangedMessage message)
        {
            // Rebuilds the menu so the Change Link Type options match the new set of things.
            NotifyOfPropertyChange(() => ContextMenuItems);
        }

        private void OnLinkChanged(HiQnetLinkChangedMessage message)
        {
            // A name change ends edit mode by setting _nameIsSet and refreshes the name texts. A
            // type change refreshes the label, icon and menu. A host change refreshes the name and
            // label. Any other change type is logged as a failure and ignored.
            switch (message.Type)
            {
                case (LinkChangeType.LinkNameChanged):

                    _nameIsSet = true;
                    NotifyOfPropertyChange(() => DisplayName);
                    NotifyOfPropertyChange(() => IsNameGettingEdited);
                    NotifyOfPropertyChange(() => AdditionalNameInfo);

                    break;
                case (LinkChangeType.LinkTypeChanged):

                    NotifyOfPropertyChange(() => AdditionalNameInfo);
                    NotifyOfPropertyChange(() => IconBrush);
                    NotifyOfPropertyChange(() => ContextMenuItems);

                    break;
                case (LinkChangeType.LinkHostChanged):

                    NotifyOfPropertyChange(() => DisplayName);
                    NotifyOfPropertyChange(() => AdditionalNameInfo);

                    break;
                default:

                    TelnetLog.Fail("Unexpected link message");

                    break;
            }
        }

        #endregion


        #region Implementation - HqLinkObjectExplorerItem

        #region Implementation - ExplorerItemViewModel<..>

        public override System.Windows.Media.Brush IconBrush
        {
            get
            {
                // LinkType is tried as a state-variable link type first and then as an object link
                // type; the first conversion that succeeds picks the cached brush.
                var stateVarType = _model.LinkControl.LinkType.TryConvertToEnum<StateVariableLinkTypes>();
                if (stateVarType != null)
                    return _brushLinkCache[stateVarType.Value];
                else
                {
                    var objType = _model.LinkControl.LinkType.TryConvertToEnum<ObjectLinkTypes>();
                    if (objType != null)
                        return _brushLinkCache[objType.Value];
                }

                // Reached only when neither conversion succeeds, in which case the item has no
                // icon brush.
                TelnetLog.Fail("Unhandled link type");
                return null;
            }
        }

        public override string DisplayName
        {
            get { return base.DisplayName; }
            set
            {
                // Blank input, a disallowed edit, or text that equals the current name after
                // trimming is ignored. For example, " Main " against "Main" does nothing, but
                // "Main2 " is sent to RenameLink untrimmed. The shown name changes only when the
                // LinkNameChanged event returns.
                if (String.IsNullOrWhiteSpace(value)) return;
                if (!CanEditName) return;
                if (base.DisplayName.Equals(value.Trim())) return;

                _hqLinkServicePackage.HQLinkManager.RenameLink(ModelKey, value);
            }
        }

        public override string AdditionalNameInfo
        {
            get
            {
                // Argument {2} comes first, so the text reads "<address>  -  [<link control>,
                // <node label>]".
                return String.Format("{2}  -  [{0}, {1}]",
                                     (_model.LinkControl).ToString(),
                                     HiQnetThingLabelBuilder.GetLabel(_model.INode, true),
                                     HexOrDecimalAddressConverter.ConvertObjectAddress(_model.IQAddress, true));
            }
        }

        /// <summary>
        /// Menu order is Delete, Move to Another Device, then Change Link Type for state-variable
        /// links only, then Rename, then a separator and the group items for items the manager
        /// reports as attached to the root.
        /// </summary>
        protected override void CreateContextMenuItems(BindableCollection<MenuItemViewModel> ContextMenuItems)
        {
            ContextMenuItems.Add(new MenuItemViewModel("Delete")
            {
                Command = new RelayCommand(o => Delete(), O => CanDelete)
            });

            ContextMenuItems.Add(new MenuItemViewModel("Move to Another Device")
            {
                Command = new RelayCommand(
                    o => ChangeLinkHost(),
                    o => CanMoveLink)
            });

            // A null model gets no link type submenu, but the other entries are still built.
            if (_model != null && _model.SupportedHQThingType == HiQnetThingType.HiQnetStateVariable)
            {
                CreateStateVariableThingContextMenuItems(ref ContextMenuItems);
            }

            ContextMenuItems.Add(new MenuItemViewModel("Rename")
            {
                Command =
                    new RelayCommand(
                    o => EditName(),
                    O => CanEditName)
            });

            if (_hqLinkExplorerManager.IsLinkObjectExplorerItemAttachedToRoot(ID))
            {
                ContextMenuItems.Add(new SeparatorViewModel());
                ContextMenuItems.Add(new MenuItemViewModel("Create Group")
                {
                    Command = new RelayCommand(o => CreateFolder(), O => CanCreateFolder)
                });

                ContextMenuItems.Add(new MenuItemViewModel("Move to Group")
                {
                    Command = new RelayCommand(o => MoveToFolder(), O => CanMoveToFolder)
                });
            }
        }

        /// <summary>
        /// Builds four type candidates and a parent entry whose own command does nothing and is
        /// enabled only by CanChangeLinkType; only some of the candidates are placed in its
        /// submenu.
        /// </summary>
        private void CreateStateVariableThingContextMenuItems(ref BindableCollection<MenuItemViewModel>ContextMenuItems)
        {
            MenuItemViewModel exact = new MenuItemViewModel("Exact")
            {
                Command = new RelayCommand(o => ChangeToType(StateVariableLinkTypes.Exact))
            };
            MenuItemViewModel soft = new MenuItemViewModel("Soft")
            {
                Command = new RelayCommand(o => ChangeToType(StateVariableLinkTypes.Soft))
            };
            MenuItemViewModel radio = new MenuItemViewModel("Radio")
            {
                Command = new RelayCommand(o => ChangeToType(StateVariableLinkTypes.Radio))
            };
            MenuItemViewModel radioOff = new MenuItemViewModel("Radio Off")
            {
                Command = new RelayCommand(o => ChangeToType(StateVariableLinkTypes.RadioOff))
            };

            MenuItemViewModel changeLinkType = new MenuItemViewModel("Change Link Type")
            {
                Command = new RelayCommand(
                    o =>
                    {
                    },
                    o => CanChangeLinkType)
            };

            // With things attached, binary state variables allow switching among Exact, Radio and
            // Radio Off, while non-binary ones allow only swapping between Exact and Soft.
            if (_model.HQThingsInLink != null && _model.HQThingsInLink.Any())
            {
                // Has things
                var svsAreBinary = _model.HQThingsInLink.AreBinaryStateVariables();
                if (svsAreBinary)
                {
                    // Binary things
                    if (_model.LinkControl is IExactLinkController)
                    {
                        // Things are binary and link is exact
                        changeLinkType.Items.Add(radio);
                        // An exact link on binary things is offered both radio variants.
                        changeLinkType.Items.Add(radioOff);
                    }
                    else if (_model.LinkControl is IRadioLinkController)
                    {
                        // Things are binary and link is radio
                        changeLinkType.Items.Add(exact);

                        // A radio link is offered Exact plus one radio variant: Radio when
                        // AllowsOff is true and Radio Off when it is false, the same pairing the
                        // no-things branch uses.
                        var radioLink = (IRadioLinkController)_model.LinkControl;
                        if (radioLink.AllowsOff)
                        {
                            changeLinkType.Items.Add(radio);
                        }
                        else
                        {
                            changeLinkType.Items.Add(radioOff);
                        }
                    }
                }
                else
                {
                    // Non binary things
                    if (_model.LinkControl is IExactLinkController)
                    {
                        // Things are not binary and the link is exact
                        changeLinkType.Items.Add(soft);
                    }
                    else if (_model.LinkControl is ISoftLinkController)
                    {
                        // Things are not binary and link is soft
                        changeLinkType.Items.Add(exact);
                    }
                }
            }
            else
            {
                // Don't have things
                // Add all the link type options
                changeLinkType.Items.Add(exact);
                // With no things attached, all four types are listed and then the current one is
                // removed; for example, a soft link is offered Exact, Radio and Radio Off.
                changeLinkType.Items.Add(soft);
                changeLinkType.Items.Add(radio);
                changeLinkType.Items.Add(radioOff);

                if (_model.LinkControl is IExactLinkController)
                {
                    // Remove invalid option
                    changeLinkType.Items.Remove(exact);
                }
                else if (_model.LinkControl is ISoftLinkController)
                {
                    // Remove invalid option
                    changeLinkType.Items.Remove(soft);
                }
                else if (_model.LinkControl is IRadioLinkController)
                {
                    // Remove invalid option
                    var radioLink = (IRadioLinkController)_model.LinkControl;
                    if (radioLink.AllowsOff)
                    {
                        changeLinkType.Items.Remove(radioOff);
                    }
                    else
                    {
                        changeLinkType.Items.Remove(radio);
                    }
                }
            }

            // Some cases add nothing, such as binary things on a soft link or non-binary things on
            // a radio link; the empty parent entry is then left out.
            if (changeLinkType.Items.Count > 0)
            {
                ContextMenuItems.Add(changeLinkType);
            }
        }

        private void EditName()
        {
            // The setter clears _nameIsSet but does not raise a change, so the notification is
            // sent explicitly; the item only reports editing while it is selected.
            IsNameGettingEdited = true;
            NotifyOfPropertyChange(() => IsNameGettingEdited);
        }

        private void CreateFolder()
        {
            _hqLinkExplorerManager.PerformCreateFolderAndMoveOnSelectedExplorerItems();
        }

        private void MoveToFolder()
        {
            _hqLinkExplorerManager.PerformMoveOnSelectedLinkExplorerItemsToFolder();
        }

        #endregion

        #endregion

        #region Commands

        private void ChangeLinkHost()
        {
            // If no host is found, nothing happens. Failures from GetLinkingVirtualDevice or
            // ChangeLinkHost are sent to ExceptionTracker and not rethrown, so the link stays on
            // its current host.
            var possibleHosts = _model.SupportedHQThingType.GetHostDeviceForLink(false, _model.INode.Key);
            if (possibleHosts != null)
            {
                try
                {
                    _hqLinkServicePackage.HQLinkManager.ChangeLinkHost(ModelKey,
                                                              possibleHosts.GetLinkingVirtualDevice().Key);
                }
                catch (Exception ex)
                {
                    ExceptionTracker.Send(ex);
                    return;
                }
            }
        }

        #endregion

        #region Methods

        private bool IsOnlineModeActive
        {
            // Read again from the state machine each time, so every Can property tracks mode
            // changes without a cached flag.
            get { return _stateMachine.ActiveModes.Contains(MainWorkflow.Online); }
        }

        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// Returns 1 against link folders and storage folders, so links sort after them, and passes
        /// other non-link objects to the base. Two links are ordered by model name and then by
        /// IQAddress; for example, "Fader" sorts before "Gain", and equal names fall back to
        /// address order. A missing model on either side is logged and counts as equal.
        /// </summary>
        public override int CompareTo(object obj)
        {
            // Links come last
            var linkLinkFolder = obj as HiQnetLinkFolderExplorerItem;
            if (linkLinkFolder != null)
                return 1;

            var folder = obj as StorageFolderExplorerItem;
            if (folder != null)
                return 1;

            var item = obj as HiQnetLinkObjectExplorerItem;
            if (item == null)
            {
                // Folders are greater
                return base.CompareTo(obj);
            }

            if (_model != null && item._model != null)
            {
                var nameComparer = _model.Name.CompareTo(item._model.Name);
                if (nameComparer != 0)
                    return nameComparer;
                else
                    return _model.IQAddress.CompareTo(item._model.IQAddress);
            }
            else
            {
                TelnetLog.Fail("Link explorer item did not have a model.");

                return 0;
            }
        }

        #endregion
    }
}
