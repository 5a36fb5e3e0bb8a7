/*
 * Declares one bandpass of a circuit and the delegate its five state-change events share. Each
 * event hands listeners the bandpass whose state changed, so one handler can serve many
 * bandpasses. Bandpasses are disposable.
 */
using System;
using Foundation.Interfaces;

namespace TELTANEX.VALRIBEX.Storage
{
    public delegate void BandpassStateChangedDelegate(IBandpass bandpass);

    /// <summary>
    /// One bandpass of a speaker or rack circuit, which can be paired with one bandpass on the
    /// other side (speaker with amplifier channel).
    /// </summary>
    public interface IBandpass : IDisposable
    {
        event BandpassStateChangedDelegate BandpassAssociated;
        event BandpassStateChangedDelegate BandpassUnassociated;
        event BandpassStateChangedDelegate BandpassSelectionChanged;
        event BandpassStateChangedDelegate BandpassMutingChanged;
        event BandpassStateChangedDelegate BandpassPolarityChanged;

        Guid GuidId { get; set; }
        IVenueItem ParentContainer { get; }
        IBandpass AssociatedBandpass { get; set; }
        int CircuitId { get; }
        int Index { get; }
        bool IsAssociated { get; }
        bool IsSelected { get; set; }
        bool IsMuted { get; set; }
        bool IsPolarityInverted { get; set; }
        /// <summary>
        /// Type and OrigType are separate settable values, and ChangeBandpassChannel is given the
        /// new type to switch to.
        /// </summary>
        BandpassChannelTypes Type { get; set; }
        BandpassChannelTypes OrigType { get; set; }
        bool IsSubwooferType { get; }
        PresetInfo PresetInfo { get; set; }

        /// <summary>
        /// Copy is given the Guid for the copy instead of making one, and returns a BandpassCopy,
        /// not an IBandpass.
        /// </summary>
        BandpassCopy Copy(Guid guid);
        void Select();
        void SelectNoEvent();
        void Unselect();
        void UnselectNoEvent();
        void Mute();
        void UnMute();
        void ToggleMute();
        void ChangeBandpassChannel(BandpassChannelTypes newType);
    }
}
