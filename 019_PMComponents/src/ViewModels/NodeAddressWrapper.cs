namespace PMComponents.ViewModels
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using ICommand = System.Windows.Input.ICommand;
    using Components;
    using Controls;
    using Foundation;
    using Foundation.Interfaces;
    using TELTANEX.VALRIBEX.Storage;
    using Utilities;

    /// <summary>
    /// A wrapper class that holds the node address of a device and has additional properties for 
    /// displaying it in the UI as well as validation when the node address is being changed.
    /// </summary>
    public class NodeAddressWrapper : NotificationBase, IDisposable
    {
        #region Data Members

        /// <summary>
        /// Command for editing the node address.
        /// </summary>
        private ICommand _updateNodeAddressCommand;

        /// <summary>
        /// The state machine
        /// </summary>
        private IStateMachine _stateMachine;
        #endregion Data Members

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="NodeAddressWrapper"/> class.
        /// </summary>
        /// <param name="model">The model this node address is associated with.</param>
        public NodeAddressWrapper(IDeviceViewModel model)
        {
            Model = model;
            _stateMachine = ServiceLocator.Instance.GetService<IStateMachine>();
            _updateNodeAddressCommand = new RelayCommand((o) => OnUpdateNodeAddress());
        }
        #endregion Constructors

        #region Public Functions

        /// <summary>
        /// Performs on Dispose.
        /// </summary>
        public void Dispose()
        {
            ((RelayCommand)_updateNodeAddressCommand).Dispose();
            _updateNodeAddressCommand = null;
        }

        #endregion Public Functions

        #region Public Properties

        /// <summary>
        /// Gets the node ID.
        /// </summary>
        public ushort? NodeId
        {
            get
            {
                return Model.Key == null
                    ? (ushort?)null
                    : NodeCollectionManager.Instance.GetAddressFromKey(Model.Key);
            }
        }
        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        public IDeviceViewModel Model { get; set; }

        /// <summary>
        /// Gets the update node address command.
        /// </summary>
        public ICommand UpdateNodeAddressCommand
        {
            get { return _updateNodeAddressCommand; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can update node address.
        /// </summary>
        public bool IsOnScreenKeypadAllowed
        {
            get { return _stateMachine.IsInMode(PMPreShowWorkflow.WorkspaceEditing) || _stateMachine.IsInMode(PMOnlineControl.AdvancedNodeDiscoverUtility); }
        }
        #endregion Public Properties

        #region Private Functions

        /// <summary>
        /// Called when [update node address].
        /// </summary>
        private void OnUpdateNodeAddress()
        {
            // An active device may veto readdressing through IsModeOKToReaddressNodeID; a model
            // that is neither passive nor active skips this check and relies only on the keypad
            // mode check below.
            var activeModel = this.Model as IActiveDeviceViewModel;
            if (this.Model is IPassiveDeviceViewModel)
            {
                // Passive devices exist only in the workspace, so they can be readdressed only
                // while the workspace is being edited, never from the discovery utility.
                if (!_stateMachine.IsInMode(PMPreShowWorkflow.WorkspaceEditing))
                {
                    return;
                }
            } 
            else if (activeModel != null && !activeModel.IsModeOKToReaddressNodeID)
            {
                return;
            }

            if (!this.IsOnScreenKeypadAllowed)
            {
                return;
            }

            // The keypad opens with the current address as text; with no key it opens with an
            // empty string.
            OnScreenKeypad keypad = new OnScreenKeypad(this.NodeId.ToString());
            bool? dialogResult = keypad.ShowDialog();
            // A null result (the window closed without a choice) is treated the same as Cancel.
            if (!dialogResult.HasValue || !dialogResult.Value)
            {
                return;
            }

            long value;
            // The TryParse result is ignored: on a parse failure value stays 0, which the range
            // check rejects along with real out-of-range input.
            long.TryParse(keypad.Value, out value);
            // HiQnet addresses run from 1 to 65534, so 0 and 65535 are both refused; for example
            // 65535 fits a ushort but is still rejected.
            if (value < 1 || value >= 65535)
            {
                WPFMessageBox.Show(
                    TeltaNexStrings.APP_NAME,
                    keypad.Value + " is an invalid HiQnet address.\nValid addresses range from 1 to 65534.",
                    WPFMessageBoxButtons.Ok,
                    WPFMessageBoxImage.Error);
                return;
            }

            // This check comes after the dialog, so a model with no key still shows the keypad but
            // never reaches the readdress below.
            if (this.NodeId == null)
            {
                return;
            }

            // node is used without a null check, so a key must always resolve to a node in the
            // collection.
            Node node = NodeCollectionManager.Instance.GetNodeByAddress((ushort)this.NodeId);
            // Entering the current address again is a no-op, which keeps the node from clashing
            // with itself in the uniqueness check below.
            if (value == node.Address)
            {
                return;
            }

            // Online lookups happen only when the network is active and the workspace is not being
            // edited; otherwise the node counts as offline and only the local collection is used
            // for uniqueness.
            bool isNodeOnline = 
                ValidateModeAndNetworkStatus() && 
                NodeCollectionManager.Instance.DiscoveryManager.GetOnlineNode(node.Address) != null;

            bool isOnlineNodeExist = ValidateModeAndNetworkStatus() && NodeCollectionManager.Instance.DiscoveryManager.GetOnlineNode((ushort)value) != null;
            Node nodeAtSelectedAddress = NodeCollectionManager.Instance.GetNodeByAddress((ushort)value);
            // An address is taken if any node in the collection or any discovered online device
            // uses it, so a device that is not yet in the venue still blocks the address.
            if (nodeAtSelectedAddress != null || isOnlineNodeExist)
            {
                WPFMessageBox.Show(
                    TeltaNexStrings.APP_NAME,
                    "There is another HiQnet device at address " + value + ".\nPlease choose a unique address.",
                    WPFMessageBoxButtons.Ok,
                    WPFMessageBoxImage.Stop);
                return;
            }

            // Online or matched nodes are readdressed on the device; an unmatched offline node
            // only has its venue address changed.
            if (isNodeOnline)
            {
                NodeCollectionManager.Instance.ReaddressDevice(node.Address, (ushort)value);              
            }
            else if (!isNodeOnline && node.IsMatched)
            {
                NodeCollectionManager.Instance.ReaddressDevice(node.Address, (ushort)value);
            }
            else
            {
                NodeCollectionManager.Instance.PMUpdateVenueNodeAddress(node.Address, (ushort)value);
            }
        }
        #endregion Private Functions

        #region IHaveDistributedFillUiInfo Members

        /// <summary>
        /// Gets the height of the device image this node address is applied to.
        /// </summary>
        /// <value>The height of the device.</value>
        public int DeviceHeight
        {
            get
            {
                if (Model != null)
                {
                    return Model.ImageHeight;
                }

                return 200; // This is the default height if a device is missing
            }
        }

        /// <summary>
        /// Gets the width of the device image this node address is applied to.
        /// </summary>
        /// <value>The width of the device.</value>
        public int DeviceWidth
        {
            get
            {
                if (Model != null)
                {
                    return Model.ImageWidth;
                }

                return 600; // This is the default width if a device is missing
            }
        }

        /// <summary>
        /// Gets the width of the device image this node address is applied to
        /// This includes the icon border that is applied on top of it when used in the distributed fill canvas.
        /// </summary>
        public int DistributedFillDeviceWidth
        {
            get { return DeviceWidth + DistributedFillViewModel.BorderThickness * 2; }
        }

        /// <summary>
        /// Gets the Distributed Fill device node ID margin.
        /// </summary>
        public Thickness DistributedFillDeviceNodeMargin
        {
            get { return new Thickness(0, DeviceHeight + DistributedFillViewModel.BorderThickness, 0, 0); }
        }
        #endregion IHaveDistributedFillUiInfo Members

        #region Object Overrides

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <param name="obj">
        /// The object to compare with the current object. 
        /// </param>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            NodeAddressWrapper other = obj as NodeAddressWrapper;
            // Equality and hash both depend on NodeId, which is read live from the collection, so
            // a readdress changes both; an instance held in a hashed collection can no longer be
            // found after that. Two wrappers with no key compare equal.
            return other != null && other.NodeId == this.NodeId;
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Zero stands for a missing key; address 0 is outside the valid range, so it does not
            // clash with a real node.
            return this.NodeId != null ? (int)this.NodeId : 0;
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            // Returns an empty string when the model has no key.
            return this.NodeId.ToString();
        }
        #endregion Object Overrides

        /// <summary>
        /// Validates the mode and network status.
        /// </summary>
        /// <returns>false, if in workspace editing mode or network is not avaliable, true otherwise.</returns>
        private bool ValidateModeAndNetworkStatus()
        {
            return NodeCollectionManager.Instance.IsNetworkActive() && !_stateMachine.IsInMode(PMPreShowWorkflow.WorkspaceEditing);
        }
    }
}
