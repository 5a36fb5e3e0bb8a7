using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Foundation;
using Foundation.Interfaces;
using TELTANEX.VALRIBEX.Storage.BLULink;
using Caliburn.Micro;

namespace TELTANEX.VALRIBEX.Storage.BLULink
{
    /// <summary>
    /// BluLink Device View Model.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public abstract class BluLinkDeviceViewModelBase : IBLULink, INetworkedAudio, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Device base for nodes on a link bus. It keeps the node listed on its current bus and
        /// marks signal names dirty when the bus changes.
        /// </summary>
        public abstract ushort NodeId { get; }

        public abstract IVenueElementKey NodeKey { get; }

        #region Presentation related properties

        private const string _header = "Device : BluLink";
        #endregion Presentation related properties

        public abstract int BLULinkChannels { get; }

        public abstract IList<IBLULinkChannel> InputChannels { get; set; }

        public abstract IList<IBLULinkChannel> OutputChannels { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Protected Members

        /// <summary>
        /// Invokes the PropertyChanged event
        /// </summary>
        /// <param name="info">name of changed property</param>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Clean up.
        /// </summary>
        public virtual void Dispose()
        {
            // Disposing marks the devices on the current bus dirty. It does not remove this node
            // from that bus.
            RunSignalNameOnBus(_currentBus);
        }
        #endregion Protected Members

        public event BusChangedDelegate BLUBusChangedEvent;

        #region Associated Node Container Family Membership

        /// <summary>
        /// Gets the device type
        /// </summary>
        public virtual string Header
        {
            get { return _header; }
        }

        /// <summary>
        /// Back pointer to the node
        /// </summary>
        public INode _associatedNode;

        /// <summary>
        /// Gets the node
        /// </summary>
        public virtual INode AssociatedNode
        {
            get { return _associatedNode; }
        }
        #endregion Associated Node Container Family Membership

        #region IQsysIOPort Members
        /// <summary>
        /// Gets or sets the Bus Selected
        /// </summary>
        private IBLULinkBus _currentBus;

        /// <summary>
        /// Gets or sets the Blu bus.
        /// </summary>
        public virtual IBLULinkBus BluLinkBus
        {
            get
            {
                return _currentBus;
            }

            set
            {
                if (_currentBus != value)
                {
                    // Keep the previous bus before AssignBus replaces it, so the event and the
                    // renaming can reach both buses.
                    IBLULinkBus prevBus = _currentBus;
                    // Setting null leaves _currentBus unchanged, yet the event still fires with
                    // prevBus equal to the current bus.
                    AssignBus(value);

                    if (null != BLUBusChangedEvent)
                    {
                        BLUBusChangedEvent(this, prevBus, _currentBus);
                    }

                    //run signam name for old and new bus
                    RunSignalNameOnBus(prevBus);
                    RunSignalNameOnBus(_currentBus);
                }
            }
        }
        
        /// <summary>
        /// run signal naming for all devivces on this bus.
        /// </summary>
        /// <param name="linkBus">The link bus.</param>
        private void RunSignalNameOnBus(IBLULinkBus linkBus)
        {
            if (linkBus != null)
            {
                // Iterates the live list, so RunSignalNaming must not add or remove devices on
                // this bus.
                foreach (INode node in linkBus.DevicesOnBus)
                {
                    RunSignalNaming(node as ISupportBLULink);
                }
            }
        }
        /// <summary>
        /// Assigns the associated node to the new bus and removes it from the previous one.
        /// </summary>
        /// <param name="newBus">The new bus.</param>
        private void AssignBus(IBLULinkBus newBus)
        {
            TelnetLog.Assert(newBus != null, "Cannot assign a null bus");
            var node = AssociatedNode;
            // With no associated node the bus is not changed at all, and the property keeps its
            // old value.
            if (node != null && newBus != null)
            {
                //add the foward reference
                if (!newBus.DevicesOnBus.Contains(node))
                {
                    newBus.DevicesOnBus.Add(node);
                }
                //Remove the old reference if it exists
                if (_currentBus != null && _currentBus.Id != newBus.Id && _currentBus.DevicesOnBus.Contains(node))
                {
                    _currentBus.DevicesOnBus.Remove(node);
                }
                _currentBus = newBus;
            }
        }

        /// <summary>
        /// Name is redone every time a new bus is selected.
        /// </summary>
        /// <param name="supportBluLinkNode">The support blulink node.</param>
        private void RunSignalNaming(ISupportBLULink supportBluLinkNode)
        {
            // run Signal NAming 
            if (supportBluLinkNode != null)
            {
                // Nodes without wiring or without an audio virtual device are skipped silently.
                IWirableNode nod = supportBluLinkNode as IWirableNode;
                if (nod != null)
                {
                    IWirableVirtualDevice vd = nod.GetVirtualDevice(WireSurfaceType.Audio);
                    if (null != vd)
                    {
                        var signalFollowingEngine = IoC.Get<ISignalFollowingEngine>();
                        // Only marks the device dirty; the signal following engine recomputes the
                        // names later.
                        signalFollowingEngine.SetDirty(vd);
                    }
                }
            }
        }
        /// <summary>
        /// Architecture Type
        /// </summary>
        public virtual Foundation.Interfaces.ArchitectureType ArchitectureType
        {
            get 
            {
                return ArchitectureType.DM;
            }
        }
        /// <summary>
        /// BluLink Device Name
        /// </summary>
        public virtual string Name { get; set; }
        #endregion

        public abstract event InputRoutingStateChanged InputRoutingChanged;
    }
}
