/*
 * Performs the final step of one device's synchronization check as a ThreadedAction. It owns the
 * DeviceStateAttributes that GetDeviceSyncInfo reads, and GetDeviceSyncInfo moves those attributes
 * through their states before starting this action. Whichever branch DoUnitOfWork takes, it leaves
 * the device in NEEDS_PARAMETER_SYNC and adds one result that describes itself.
 */
using Foundation;
using Foundation.Interfaces;
using System;
using Utilities;

namespace NetworkSynchronization
{
    public class CheckDeviceState : ThreadedAction
    {
        public DeviceStateAttributes DeviceStateAttr { get; private set; }

        public CheckDeviceState(INode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("CheckDeviceState constructor");
            }

            // With no detected device, the check needs no default configuration, so
            // GetDeviceSyncInfo can start it as soon as it reaches WAITING_FOR_CONFIG.
            DeviceStateAttr = new DeviceStateAttributes
            {
                Device = null,
                StorageNode = node,
                DeviceState = DeviceStateEnum.REQUEST_ATTRIBUTES,
                DefaultConfigCreated = true //dont need to wait for config :)
            };
        }

        public CheckDeviceState(IDetectedNode device, INode node)
        {
            if (device == null || node == null)
            {
                throw new ArgumentNullException("CheckDeviceState constructor");
            }

            DeviceStateAttr = new DeviceStateAttributes
            {
                Device = device,
                StorageNode = node,
                DeviceState = DeviceStateEnum.REQUEST_ATTRIBUTES
            };
        }

        protected override bool DoUnitOfWork()
        {
            var london = DeviceStateAttr.StorageNode as ISoundwebLondonNode;
            // Only a non-London node in CHECK_STATE gets past this test. A London node, or a call
            // in any other state, is recorded as a DeviceCheckFailed error.
            if(DeviceStateAttr.DeviceState != DeviceStateEnum.CHECK_STATE || london != null)
            {
                _results.Add(new ThreadedActionResult
                {
                    Code = ThreadedActionResult.Codes.DeviceCheckFailed,
                    SeverityLevel = ThreadedActionResult.Severity.Error,
                    Message = ToString()
                });
                DeviceStateAttr.DeviceState = DeviceStateEnum.NEEDS_PARAMETER_SYNC;
                return false;
            }

            if(london == null)
            {
                DeviceStateAttr.DeviceState = DeviceStateEnum.NEEDS_PARAMETER_SYNC;
            }
            _results.Add(new ThreadedActionResult { Code = ThreadedActionResult.Codes.General, SeverityLevel = ThreadedActionResult.Severity.Info, Message = ToString() });
            // Both paths return false, the same value GetDeviceSyncInfo returns once its own work
            // is finished.
            return false;
        }

    }
}
