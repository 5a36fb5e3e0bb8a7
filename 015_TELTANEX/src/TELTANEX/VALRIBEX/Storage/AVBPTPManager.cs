namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// Holds the PTP clock-sync state variables of one node, as described by the key comments
    /// below. It only keeps the references it is given and does nothing with their values.
    /// </summary>
    public sealed class AVBPTPManager
    {
        #region Constructor
        /// <summary>
        /// Each argument is stored as given. A null argument is kept and is returned by the
        /// matching SV property.
        /// </summary>
        public AVBPTPManager(StateVariable peerAVBCapablePrimary, StateVariable peerAVBCapableSecondary, StateVariable isGrandMaster, StateVariable grandMasterID, StateVariable ptpLocked, StateVariable pathDelay, StateVariable priority1, StateVariable priority2, StateVariable portMACPrimary, StateVariable portMACSecondary)
        {
            _peerAVBCapablePrimary = peerAVBCapablePrimary;
            _peerAVBCapableSecondary = peerAVBCapableSecondary;
            _isGrandMaster = isGrandMaster;
            _grandMasterID = grandMasterID;
            _ptpLocked = ptpLocked;
            _pathDelay = pathDelay;
            _priority1 = priority1;
            _priority2 = priority2;
            _portMACPrimary = portMACPrimary;
            _portMACSecondary = portMACSecondary;
        }
        #endregion Constructor

        private StateVariable _peerAVBCapablePrimary;
        /// <summary>
        /// Key1: Peer AVB Capable: Indicates if the connected link is AVB Capable
        /// </summary>
        public StateVariable PeerAVBCapablePrimarySV { get { return _peerAVBCapablePrimary; } }

        private StateVariable _peerAVBCapableSecondary;
        public StateVariable PeerAVBCapableSecondarySV { get { return _peerAVBCapableSecondary; } }

        private StateVariable _isGrandMaster;
        /// <summary>
        /// Key2: Is Grand Master: True: Node is Network Grand Master Clock, False: Node is not Grand Master, 
        /// Node will need to listen on the connected port to determine MasterID</summary>
        public StateVariable IsGrandMasterSV { get { return _isGrandMaster; } }

        private StateVariable _grandMasterID;
        /// <summary>
        /// Key3: Network Grand Master ID: 8-Byte Grand Master ID if key2 is false, 
        /// Devices will need to listen for the Network MasterID to set this field.
        /// If the device is PTP Aware and does not see a Grand Master on the network, the Grand Master ID will be zeroed out
        /// </summary>
        public StateVariable GrandMasterIDSV { get { return _grandMasterID; } }

        private StateVariable _ptpLocked;
        /// <summary>
        /// Key4:
        /// 1 bit: Uses key2 and Key3: PTP Locked: Indicates to Controller that the Node is PTP Locked to appropriate Grand Master
        /// </summary>
        public StateVariable PTPLockedSV { get { return _ptpLocked; } }

        private StateVariable _pathDelay;
        public StateVariable PathDelaySV { get { return _pathDelay; } }

        private StateVariable _priority1;

        public StateVariable Priority1SV { get { return _priority1; } }

        private StateVariable _priority2;

        public StateVariable Priority2SV { get { return _priority2; } }

        private StateVariable _portMACPrimary;

        private StateVariable _portMACSecondary; 
    }
}
