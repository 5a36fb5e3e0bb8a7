// Stands in for HiQnet address negotiation, in which the program offers an address on the network
// and takes it when no device answers that it holds it. The devices are not rebuilt and nothing is
// sent, so no device answers and the first address offered is taken.
using System;

namespace TELTANEX.VALRIBEX.Networking
{
    /// <summary>
    /// Finds a HiQnet node address (1 to 65534) for this program, directly or through the HiQnet
    /// listener.
    /// </summary>
    public class AddressNegotiator
    {
        public enum AddressNegotiatorStatus
        {
            NegotiationSucceeded,
            NegotiationFailed,
            AddressNodesTimeoutArpError
        }

        private static readonly Random _random = new Random();

        /// <summary>
        /// With useHiQnetListener the address is asked for through the listener; both ways take
        /// the same course here.
        /// </summary>
        public AddressNegotiator(bool useHiQnetListener)
        {
        }

        /// <summary>
        /// The address negotiated last; 0 before a negotiation succeeds.
        /// </summary>
        public ushort NodeAddress { get; private set; }

        public AddressNegotiatorStatus NegotiateNodeAddress()
        {
            NodeAddress = (ushort)_random.Next(1, ushort.MaxValue);
            return AddressNegotiatorStatus.NegotiationSucceeded;
        }
    }
}
