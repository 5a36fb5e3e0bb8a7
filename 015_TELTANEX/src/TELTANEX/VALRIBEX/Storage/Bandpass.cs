/*
 * Models one bandpass channel that can be paired with another bandpass. It raises events when it
 * is associated, unassociated, selected, muted or has its polarity changed. Pairing copies the
 * partner's channel type, and unpairing restores the original one. Mute changes go to the
 * output-mute state variables of the rack bandpass, including linked channels; the rack bandpass
 * is this object if it is a RackBandpass, otherwise the associated one. Outside changes to that
 * state variable are fed back into IsMuted. Polarity goes through a state variable that derived
 * code supplies.
 */
using System;
using System.Linq;
using Caliburn.Micro;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Drawing.Design;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Foundation;
using Foundation.Interfaces;
using Utilities;
using System.Windows.Media.Animation;


namespace TELTANEX.VALRIBEX.Storage
{
    public class Bandpass : IBandpass, IDisposable
    {
        /// <summary>
        /// Shared by all instances to turn the type string into BandpassChannelTypes in the
        /// constructor and back into a string in Copy.
        /// </summary>
        protected readonly static IEnumDescConverterCache _enumDescrCache = global::Utilities.ServiceLocator.Instance.GetService<IEnumDescConverterCache>();

        /// <summary>
        /// While this is null, IsPolarityInverted reads as false and writes to it are ignored.
        /// </summary>
        protected StateVariable PolaritySv;

        public event BandpassStateChangedDelegate BandpassAssociated;
        public event BandpassStateChangedDelegate BandpassUnassociated;
        public event BandpassStateChangedDelegate BandpassSelectionChanged;
        public event BandpassStateChangedDelegate BandpassMutingChanged;
        public event BandpassStateChangedDelegate BandpassPolarityChanged;

        #region Constructors

        /// <summary>
        /// The two delegates passed in are subscribed at once, so association changes made later
        /// through AssociatedBandpass reach them.
        /// </summary>
        public Bandpass(IVenueItem parentContainer, string type, BandpassStateChangedDelegate bandpassAssociated, BandpassStateChangedDelegate bandpassUnassociated)
        {
            ParentContainer = parentContainer;
            Type = _enumDescrCache.StringToEnum<BandpassChannelTypes>(type);
            OrigType = Type;  // Remember the original type
            BandpassAssociated += bandpassAssociated;
            BandpassUnassociated += bandpassUnassociated;
        }

        #endregion Constructors

        #region IBandpass Members
        public Guid GuidId { get; set; }

        public IVenueItem ParentContainer { get; private set; }

        private IBandpass _associatedBandpass;

        bool _isSelected;

        bool _isMuted;

        private PresetInfo _presetInfo;

        public virtual IBandpass AssociatedBandpass
        {
            get { return _associatedBandpass; }
            set
            {
                // Assigning the current partner again does nothing and raises no events.
                if (object.Equals(_associatedBandpass, value)) return;
                if (_associatedBandpass != null)
                {
                    // The old partner is unhooked and this side's preset and type are reset before
                    // BandpassUnassociated fires, so handlers see the restored state.
                    _associatedBandpass.BandpassUnassociated -= AssociatedBandpass_Unassociated;
                    _associatedBandpass = null;

                    _presetInfo = null;

                    // Reset the Bandpass type
                    Type = OrigType;
                    if (BandpassUnassociated != null) BandpassUnassociated(this);
                }

                _associatedBandpass = value;

                if (_associatedBandpass != null)
                {
                    _associatedBandpass.BandpassUnassociated += AssociatedBandpass_Unassociated;
                    // While paired, this bandpass takes its partner's type; OrigType keeps the
                    // value to restore on unpairing.
                    Type = value.Type;
                    if (BandpassAssociated != null) BandpassAssociated(this);
                }

                // Fires on every real change of partner, including unpairing, even though
                // selection itself did not change.
                if (BandpassSelectionChanged != null)
                    BandpassSelectionChanged(this);
            }
        }

        public virtual int CircuitId { get; protected set; }

        public bool IsAssociated
        {
            get { return (AssociatedBandpass != null); }
        }

        public virtual int Index { get; protected set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                if (BandpassSelectionChanged != null) BandpassSelectionChanged(this);
            }
        }



        public bool IsMuted
        {
            get { return _isMuted; }
            set
            {
                if (_isMuted == value) return;
                _isMuted = value;
     

                // The field is updated before the amplifier is set, so the rack bandpass and state
                // variables see the new value.
                UpdateAmpMuting();
                if (BandpassMutingChanged != null)
                    BandpassMutingChanged(this);
            }
        }

        private void UpdateAmpMuting()
        {
            bool thisIsRackBandpass = this is RackBandpass;
            // Only the rack side of a pair owns amplifier mute state variables; a non-rack
            // bandpass with no partner skips the amplifier update.
            var rackBandpass = thisIsRackBandpass ? this : AssociatedBandpass;
           

            if (rackBandpass == null) return;

            // When the rack bandpass is this object, the assignment returns early because the
            // value already matches.
            rackBandpass.IsMuted = IsMuted;

            var cData = rackBandpass as IChannelData;
            if (cData == null) return;

            SetMuteSv(cData.DeviceKey, cData.ChannelNumber, IsMuted);
            if (cData.HasLinkedChannels)
            {
                foreach (int channel in cData.LinkedChannels)
                {
                    SetMuteSv(cData.DeviceKey, channel, IsMuted);
                }
            }
        }

        /// <summary>
        /// Sets the output-mute state variable for one amplifier channel; a missing state variable
        /// is skipped.
        /// </summary>
        private void SetMuteSv(IVenueElementKey deviceKey, int channel, bool muted)
        {
            StateVariable muteSv = PMAmplifierSVTableBasic.GetMonitorParameter(deviceKey, channel, PMMonitorParameterType.OutputMute);
            if (muteSv == null) return;

            // Removing before adding keeps the handler attached only once, however many times the
            // mute is set.
            muteSv.SvChanged -= MuteSV_SvChanged;
            muteSv.SvChanged += MuteSV_SvChanged;

            // set the state of the sv only if its needed
            var svMuteValue = Convert.ToInt64(muteSv.Value);
            var ourMuteValue = Convert.ToInt64(muted ? 1 : 0);

            // Writes only on a real difference, and passes this as the sender so MuteSV_SvChanged
            // ignores the echo of this write.
            if (svMuteValue != ourMuteValue)
                muteSv.SetValue(this, muted ? 1 : 0);
        }

        public Foundation.Interfaces.BandpassChannelTypes Type { get; set; }
        public Foundation.Interfaces.BandpassChannelTypes OrigType { get; set; }
        

        public bool IsSubwooferType
        {
            // Recomputed from the current Type, so it follows the partner's type while associated.
            get { return BandpassTypesTests.IsSub(Type); }
        }
        public PresetInfo PresetInfo
        {
            get { return _presetInfo; }
            set { _presetInfo = value; }
        }

        public bool IsPolarityInverted
        {
            get { return ((PolaritySv != null) && ((byte)PolaritySv.Value) == 1); }
            set
            {
                if (PolaritySv != null)
                {
                    // Writes and notifies only when the requested state differs from the value
                    // held in the state variable.
                    if (value != (((byte)PolaritySv.Value) == 1))
                    {
                        PolaritySv.SetValue(this, value ? 1 : 0);

                        // Notify
                        if (BandpassPolarityChanged != null)
                        {
                            this.BandpassPolarityChanged(this);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An associated bandpass also records its partner's index, circuit and parent path, so the
        /// copy carries the pairing.
        /// </summary>
        public BandpassCopy Copy(Guid guid)
        {
            string type = _enumDescrCache.EnumToString<BandpassChannelTypes>(Type);
            if (IsAssociated)
                return new BandpassCopy(CircuitId, Index, type, AssociatedBandpass.Index, AssociatedBandpass.CircuitId, AssociatedBandpass.ParentContainer.Path, guid);

            return new BandpassCopy(CircuitId, Index, type, guid);
        }

        public void Select()
        {
            IsSelected = true;
        }

        /// <summary>
        /// Sets the field directly, so no BandpassSelectionChanged event is raised.
        /// </summary>
        public void SelectNoEvent()
        {
            if (!IsSelected)
            {
                _isSelected = true;
            }
        }

        public void Unselect()
        {
            IsSelected = false;
        }

        public void UnselectNoEvent()
        {
            if (IsSelected)
            {
                _isSelected = false;
            }
        }

        public void Mute()
        {
            IsMuted = true;
        }

        public void UnMute()
        {
            IsMuted = false;
        }

        public void ToggleMute()
        {
            IsMuted = !IsMuted;
        }

        #endregion IBandpass Members

        #region IDisposable Members

        public bool Disposed;

        public virtual void Dispose()
        {
            if (Disposed) return;

            // The mute handler is unhooked before the partner is cleared, because
            // GetAssociatedMuteSV needs the partner to find the state variable.
            var muteSv = GetAssociatedMuteSV();
            if (muteSv != null)
            {
                muteSv.SvChanged -= MuteSV_SvChanged;
            }

            // Clearing the partner can still raise BandpassUnassociated and
            // BandpassSelectionChanged, since the handlers are dropped only after this line.
            AssociatedBandpass = null;
            BandpassAssociated = null;
            BandpassUnassociated = null;
            BandpassSelectionChanged = null;
            BandpassMutingChanged = null;
            BandpassPolarityChanged = null;

            Disposed = true;
        }

        #endregion IDisposable Members

        #region Protected

        /// <summary>
        /// Returns null when the channel's device node does not implement IDoSignalGeneration.
        /// </summary>
        protected StateVariable GetPolaritySv(IChannelData c)
        {
            // This cast will fail when we define our own way to get polarity
            var doSignalGeneration = NodeCollectionManager.Instance.GetNodeByKey(c.DeviceKey) as IDoSignalGeneration;
            if (doSignalGeneration == null) return null;

            return doSignalGeneration.GetPolarity(c.ChannelNumber);
        }

        #endregion Protected

        #region Private

        /// <summary>
        /// called when the associated bandpass becomes unassociated
        /// </summary>
        /// <param name="bandpass"></param>
        private void AssociatedBandpass_Unassociated(IBandpass bandpass)
        {
            // Lets the pair come apart from either side: when the partner unpairs, this side
            // resets its own type and raises its events.
            AssociatedBandpass = null;
        }

        private void MuteSV_SvChanged(object sender, StateVariable sv, eSvChangeType type)
        {
            var assMuteSv = GetAssociatedMuteSV();
            long tempValueChanged;
            // Reacts only to value changes made by someone else on the rack mute state variable,
            // and only when the value parses as an integer.
            if (type != eSvChangeType.OwnerChanged
                && sender != this  // dont react for our own sv changes
                && assMuteSv != null && assMuteSv.Address.Equals(sv.Address) && long.TryParse(sv.Value.ToString(), out tempValueChanged))
            {
                // Assigned to the field, not the property, so the change is not written back to
                // the amplifier.
                _isMuted = (byte)sv.Value == 1;

                // notify
                if (BandpassMutingChanged != null)
                    BandpassMutingChanged(this);
            }
        }

        private StateVariable GetAssociatedMuteSV()
        {
            bool thisIsRackBandpass = this is RackBandpass;
            var rackBandpass = thisIsRackBandpass ? this : AssociatedBandpass;

            if (rackBandpass == null) return null;

            var cData = rackBandpass as IChannelData;
            if (cData == null) return null;

            return PMAmplifierSVTableBasic.GetMonitorParameter(cData.DeviceKey, cData.ChannelNumber, PMMonitorParameterType.OutputMute);
        }

        #endregion Private

        public void ChangeBandpassChannel(BandpassChannelTypes newType)
        {
            // Only Type changes; OrigType stays, so unassociating restores the earlier type.
            Type = newType;
        }
    }
}
