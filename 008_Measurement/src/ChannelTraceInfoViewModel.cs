/*
 * Lets a dialog edit a channel's name, color, line thickness, offset and inversion on a cloned
 * copy, so the original channel changes only when the user confirms. Initialize must run first: it
 * keeps the original, makes the clone the view binds to, and sets the flags that enable or lock
 * fields. OnOk copies the edited values back to the original, then closes with a true result.
 * OnCancel closes with a false result and drops the clone. Touch handlers on the name and offset
 * fields open on-screen input.
 */
using Caliburn.Micro;
using Foundation.Interfaces;
using PMComponents.Controls;
using System;
using System.Windows.Input;

namespace Measurement
{
    public class ChannelTraceInfoViewModel : Screen, IChannelTraceInfoViewModel, IDisposable
    {
        #region IChannelTraceInfoViewModel Members
        private IMeasurementInfo _originalChannelInfo;

        public void Initialize(IMeasurementInfo channelInfo, bool isInTransferMode, bool isInRTAMode, bool isChannel)
        {
            _originalChannelInfo = channelInfo;
            // All edits land on this clone, so cancelling leaves the caller's object unchanged.
            ChannelDetails = channelInfo.Clone();
            IsInTransferMode = isInTransferMode;
            IsNotInRTAMode = !isInRTAMode;
            // This amounts to transfer OR RTA: transfer false and RTA true gives true, and both
            // false gives false.
            IsOffsetEnabled = isInTransferMode ? true : isInRTAMode; // Offset should not be enabled for Locked/Non-Transfer Mode
            IsNameReadonly = isChannel;

            DisplayName = "Info";
            NotifyOfPropertyChange(() => ChannelDetails); // Call explicit notify, rather than regular method, as Properties inside ChannelDetails might not notify by design.
        }

        public IMeasurementInfo ChannelDetails { get; set; }
        public bool IsInTransferMode { get; set; }
        public bool IsNotInRTAMode { get; set; }
        public bool IsOffsetEnabled { get; set; }
        public bool IsNameReadonly { get; set; }

        public void OnOk()
        {
            // Copying before closing means the caller already sees the new values when it reads
            // the true dialog result.
            AcceptChanges();
            TryClose(true);
        }

        public void OnCancel()
        {
            TryClose(false);
        }

        public void Name_PreviewMouseUp(object sender, MouseButtonEventArgs eventArgs)
        {
            OnScreenKeypad.AlphaKeyboard(sender);
        }

        public void Offset_PreviewMouseUp(object sender, MouseButtonEventArgs eventArgs)
        {
            OnScreenKeypad.IntegerKeypad(sender, true);
        }

        public void Dispose()
        {

        }
        #endregion

        #region Records accepted changes
        // Assumes that allowed values have already been validated by UI
        private void AcceptChanges()
        {
            // Only these five properties are written back, so any other edit made on the clone is
            // discarded.
            _originalChannelInfo.Name = ChannelDetails.Name;
            _originalChannelInfo.Color = ChannelDetails.Color;
            _originalChannelInfo.GraphLineThickness = ChannelDetails.GraphLineThickness;
            _originalChannelInfo.Offset = ChannelDetails.Offset;
            _originalChannelInfo.IsInverted = ChannelDetails.IsInverted;
        }
        #endregion
    }
}
