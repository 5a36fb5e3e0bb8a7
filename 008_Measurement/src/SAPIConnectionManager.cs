/*
 * Finds peers by UDP broadcast and a TCP response listener, then exchanges framed binary requests
 * and replies with one peer through MsrmtClient. SendBroadcastMessage sends an 8-byte payload from
 * each up, non-loopback IPv4 address and starts a listener on port 25000 unless one exists; its
 * accepted connections become PMSmaartAppDiscovered events on the UI thread. OpenSmaartComm must
 * run before SendSmaartRequest actually sends anything. Replies go from ReceivedData through
 * ParseAndCreateSAPIParamsMsg to MsrmtMsgReceived, and most parse failures clear the sender queue
 * and resend the request held in _lastSentMsg.
 */
using Caliburn.Micro;
using Foundation;
using Foundation.Events;
using Foundation.Interfaces;
using Measurement.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Utilities;

namespace Measurement
{
    public class SAPIConnectionManager : ISAPIConnectionManager
    {
        /// <summary>
        /// Written into the header of each message built by CreateSAPIMessage, together with
        /// MESSAGE_HDR_VERSION.
        /// </summary>
        private const int API_VERSION = 1;
        private const int MESSAGE_HDR_VERSION = 1;
        /// <summary>
        /// UDP destination port for discovery, TCP port of the response listener, the port value
        /// inside the discovery payload, and the size of the response read buffer.
        /// </summary>
        private const int BROADCAST_PORT_NO = 25000;
        private const int INT_BYTE_SIZE = 4;
        /// <summary>
        /// Hex text turned into the first 4 payload bytes and compared with the first 4 bytes of
        /// each discovery response.
        /// </summary>
        private const string SAPI_BROADCAST_ID = "676E6970";
        /// <summary>
        /// Parsed as a hexadecimal int and written as the first 4 bytes of each outgoing packet.
        /// </summary>
        private const string SAPI_SIGNATURE_ID = "4164616D";
        /// <summary>The setting naming the address discovery is sent to; every network's broadcast when unset.</summary>
        public const string BROADCAST_ADDRESS_SETTING = "MeasurementBroadcastAddress";
        /// <summary>
        /// Six 4-byte message-header fields: two versions, message ID, command ID, error and
        /// parameter size.
        /// </summary>
        private const int MSG_SIZE = 24;
        /// <summary>
        /// Packet header: signature plus message size, 4 bytes each.
        /// </summary>
        private const int HEADER_SIZE = 8;

        #region private variables
        /// <summary>
        /// Starts at 0 and grows by one per SendSmaartRequest call, resends included.
        /// </summary>
        private int _messageID;
        /// <summary>
        /// Set once the listener task runs; SendBroadcastMessage checks it to avoid starting
        /// another listener.
        /// </summary>
        private TcpListener _broadcastListener;
        private IPEndPoint _selectedSmaartApp;
        private IEventAggregator _events;
        private CancellationTokenSource _discoverCancelToken;
        private MsrmtClient _msrmtClient;
        /// <summary>
        /// Last request passed to SendSmaartRequest, kept so a failed reply parse can resend it.
        /// </summary>
        private LastSentMsg _lastSentMsg;
        #endregion

        #region constructor
        public SAPIConnectionManager(IEventAggregator events)
        {
            GuardClause.Confirm("SAPIConnectionManager c'tor", events);
            _events = events;
            _lastSentMsg = new LastSentMsg();
        }
        #endregion

        public IPEndPoint SelectedSmaartApp
        {
            get{ return _selectedSmaartApp; }
        }

        public void SetSmaartApp(IPEndPoint endPoint)
        {
            _selectedSmaartApp = endPoint;
        }

        //use threading for asynchronous response
        public void SendBroadcastMessage()
        {
            // One sender per IPv4 unicast address of each up, non-loopback interface, so the
            // broadcast goes out on each such network.
            List<UdpClient> udpClients = new List<UdpClient>();
            foreach (var netCardInfo in NetworkInterface.GetAllNetworkInterfaces())
            {
                //if up and have a lease (i.e. not a loopback) where we could receive broadcast
                if (netCardInfo.OperationalStatus == OperationalStatus.Up &&
                    netCardInfo.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                {
                    foreach (var addressInfo in netCardInfo.GetIPProperties().UnicastAddresses)
                    {
                        if (addressInfo.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            //we are assigned an IP with out group port, try to bind on any given one
                            var udpClient = new UdpClient(new IPEndPoint(addressInfo.Address, 0));
                            if (udpClient != null)
                            {
                                udpClients.Add(udpClient);
                            }
                        }
                    }
                }
            }

            // Bytes 0-3 come from SAPI_BROADCAST_ID, two hex digits per byte in string order;
            // bytes 4-7 hold BROADCAST_PORT_NO in BitConverter byte order, the same port the TCP
            // listener binds.
            var payload = new byte[8];
            var broadcastBA = StringToByteArray(SAPI_BROADCAST_ID);
            var portBA = BitConverter.GetBytes(BROADCAST_PORT_NO);
            //combine in payload
            Buffer.BlockCopy(broadcastBA, 0, payload, 0, INT_BYTE_SIZE);
            Buffer.BlockCopy(portBA, 0, payload, INT_BYTE_SIZE, INT_BYTE_SIZE);

            //send on each found UdpClient to send the broadcast message
            foreach (var udpClient in udpClients)
            {
                // Each client is closed after its single send whether or not it throws, so one
                // failing interface does not stop the others.
                try
                {
                    // The target comes from the MeasurementBroadcastAddress setting, defaulting to
                    // 255.255.255.255.
                    udpClient.Send(payload, payload.Length, RegistryAccess.GetStringRegistryValue(BROADCAST_ADDRESS_SETTING, IPAddress.Broadcast.ToString()), BROADCAST_PORT_NO);
                    udpClient.Close();
                }
                catch (System.Exception)
                {
                    udpClient.Close();
                    continue; //not big deal
                }
            }

            //see if we got any active listener
            if (_broadcastListener != null)
            {
                return;
            }

            // The token only decides whether the pool task starts; the listener code never reads
            // it.
            _discoverCancelToken = new CancellationTokenSource();
            CancellationToken ct = _discoverCancelToken.Token;
            Task.Factory.StartNew(() => { StartBrodcastResposeListener(); }, ct);
        }

        // Starts a new Broadcast response listner if not active already.
        public void StartBrodcastResposeListener()
        {
            _broadcastListener = new TcpListener(IPAddress.Any, BROADCAST_PORT_NO);
            if (_broadcastListener == null)
            {
                return;
            }

            _broadcastListener.Start();
            // Returns at the first pending await inside AcceptBroadcastListenerClient, so this
            // call does not block while connections are awaited.
            AcceptBroadcastListenerClient(_broadcastListener);
        }

        public void StopBroadcastResponseListener()
        {
            // Only the token source is cancelled; _broadcastListener is neither stopped nor
            // cleared, so later SendBroadcastMessage calls still skip starting a listener.
            if (_discoverCancelToken != null)
            {
                _discoverCancelToken.Cancel();
            }
        }

        // Accept incoming broadcast responses.
        private async void AcceptBroadcastListenerClient(TcpListener listener)
        {
            //will stop when broadcast listener will be disposed
            TcpClient tcpClient = null;
            // On ConnectionReset tcpClient stays null and execution falls through to the next
            // accept.
            try
            {
                tcpClient = await listener.AcceptTcpClientAsync();
            }
            catch (SocketException ex)
            {
                if (ex.SocketErrorCode != SocketError.ConnectionReset)
                {
                    return;
                }
            }
            catch (Exception)
            {
                return;
            }

            if (tcpClient != null)
            {
                // An exception while parsing closes the client, and accepting carries on.
                try
                {
                    if (tcpClient.Connected)
                    {
                       ParseBroadcastResponse(tcpClient);
                    }
                }
                catch (Exception)
                {
                    tcpClient.Close();
                }
            }

            // Recurses after each client so accepting continues for as long as the listener lives;
            // an accept that fails other than by a connection reset ends the chain.
            AcceptBroadcastListenerClient(listener);
        }

        /**
         * Ignores received data that does not fulfill the requirements of Broadcast response.
         **/
        private void ParseBroadcastResponse(TcpClient tcpClient)
        {
            if (tcpClient == null)
            {
                return;
            }
            NetworkStream stream = tcpClient.GetStream();
            // The buffer starts zeroed, so bytes a short response never fills read as zero.
            Byte[] data = new Byte[BROADCAST_PORT_NO];

            // Read the first batch of the TcpServer response bytes.
            int bytes = 0;
            int totalData = 0;
            if (stream.CanRead)
            {
                do
                {
                    bytes = stream.Read(data, 0, data.Length);
                    totalData += bytes;
                }
                while (stream.DataAvailable);
            }

            // Response layout mirrors the discovery payload: bytes 0-3 are the signature, bytes
            // 4-7 the responder's port as an Int32 in BitConverter order.
            byte[] signatureBA = new byte[INT_BYTE_SIZE];
            byte[] smaartPortBA = new byte[INT_BYTE_SIZE];
            for (int i = 0; i < INT_BYTE_SIZE; i++)
            {
                signatureBA[i] = data[i];
                smaartPortBA[i] = data[i + 4];
            }

            var signature = ByteArrayToString(signatureBA);
            // ByteArrayToString yields lowercase hex, so both sides are upper-cased to compare
            // without regard to case.
            if (signature.ToUpper() == SAPI_BROADCAST_ID.ToUpper())
            {
                var port = BitConverter.ToInt32(smaartPortBA, 0);
                //extract source address if not IP give special pop up to user
                IPAddress endPoint;
                IPEndPoint remoteEndPoint = tcpClient.Client.RemoteEndPoint as IPEndPoint;
                // The published endpoint pairs the TCP connection's source address with the port
                // from the response, not with the connection's own source port.
                if (remoteEndPoint != null && IPAddress.TryParse(remoteEndPoint.Address.ToString(), out endPoint))
                {
                    IPEndPoint discoveredSmaartApp = new IPEndPoint(endPoint, port);
                    ExecuteOnUIThread(() => 
                    { 
                        _events.Publish(new PMSmaartAppDiscovered { SmaartAPI = discoveredSmaartApp });
                    });
                }
            }

            // Closed for matching and non-matching responses alike; a throw before this point is
            // handled by the caller's catch, which closes it.
            tcpClient.Close();
        }

        public bool OpenSmaartComm(IPAddress endPoint, int portNumber, int timeoutInterval)
        {
            // A new MsrmtClient replaces any earlier one held in _msrmtClient, even when setup
            // then fails.
            IPEndPoint ep = new IPEndPoint(endPoint, portNumber);
            _msrmtClient = new MsrmtClient(ep, _events);
            if (_msrmtClient.SetupConnection(timeoutInterval))
            {
                // The handler is attached only after SetupConnection succeeds.
                _msrmtClient.ReceivedData += new ReceivedDataHandler(msrmtClient_ReceivedData);

                //Form test Echo command to see if we are connected to right Smaart user.
                SAPICmdEcho echoCmd = new SAPICmdEcho();
                echoCmd.InputMsg = "test:test";
                // The echo uses the normal send path, so it becomes _lastSentMsg and takes the
                // current message ID; true means the connection was set up, not that the echo was
                // answered.
                SendSmaartRequest(echoCmd.CommandID, echoCmd);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Called by MsrmtClient per received buffer; only buffers that parse into a known command
        /// with valid parameters are published.
        /// </summary>
        void msrmtClient_ReceivedData(byte[] data)
        {
            ISAPIMsg sapiMsg = null;
            if (ParseAndCreateSAPIParamsMsg(data, out sapiMsg))
            {
                _events.Publish(new MsrmtMsgReceived { Message = sapiMsg });
            }
        }

        /// <summary>
        /// Recorded before framing, so a later parse failure resends exactly this request.
        /// </summary>
        public bool SendSmaartRequest(int commandID, ISAPIMsg sapiMsg, bool forced = false)
        {
            _lastSentMsg.CommandID = commandID;
            _lastSentMsg.Message = sapiMsg;

            byte[] packetToBeSend;
            string parameters = sapiMsg.GetParams;
            CreateSAPIMessage(commandID, parameters, _messageID, out packetToBeSend);
            if (_msrmtClient != null)
            {
                // To process synchronous export request within stream
                _msrmtClient.SendData(packetToBeSend, commandID, forced);
            }
            // The ID advances even with no client, and the method returns true in every case, so
            // the result cannot reveal a missing connection.
            _messageID++;
            return true;
        }

        /// <summary>
        /// Returns true if there is an active connection to Smaart.
        /// </summary>
        public bool IsSmaartConnectionActive
        {
            get
            {
                return (_msrmtClient != null && _msrmtClient.IsConnectionAvailable);
            }
        }

        /// <summary>
        /// Nothing is published when no client was ever opened; afterwards _msrmtClient stays
        /// assigned, so IsSmaartConnectionActive depends on the disposed client's
        /// IsConnectionAvailable.
        /// </summary>
        public void CloseSmaartComm()
        {
            if (_msrmtClient != null)
            {
                _msrmtClient.ClearSenderQueue();
                _msrmtClient.Dispose();
                _events.Publish(new PMMsrmtConnectionStatusMsg { IsConnected = false });
            }
        }  

        private void ExecuteOnUIThread(Action action)
        {
            // Caliburn runs it through the application's dispatcher; without a WPF application it
            // runs on the calling thread (unit tests).
            Execute.OnUIThread(action);
        }

        /// <summary>
        /// Two lowercase hex digits per byte, e.g. {0x0A, 0xFF} gives "0aff".
        /// </summary>
        private string ByteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
            {
                hex.AppendFormat("{0:x2}", b);
            }
            return hex.ToString();
        }

        /// <summary>
        /// Reads two characters from each even index, e.g. "0AFF" gives {0x0A, 0xFF}; an odd-length
        /// string makes the last Substring throw.
        /// </summary>
        private byte[] StringToByteArray(string hex)
        {
            return Enumerable.Range(0, hex.Length)
                     .Where(x => x % 2 == 0)
                     .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                     .ToArray();
        }

        /// <summary>
        /// Packet layout, each integer 4 bytes in BitConverter order: 0 signature, 4 message size,
        /// 8 header version, 12 API version, 16 message ID, 20 command ID, 24 error, 28 parameter
        /// size, then UTF-8 parameters from 32.
        /// </summary>
        private void CreateSAPIMessage(int commandID, string parameters, int messageID, out byte[] packetToBeSend)
        {
            int messageSize = 0;

            //Prepare Step1 - Form data
            SAPIMsgHeader msgHdr = new SAPIMsgHeader();
            msgHdr.APIVersion = API_VERSION;
            msgHdr.HaderVersion = MESSAGE_HDR_VERSION;
            msgHdr.MessageID = messageID;
            msgHdr.CommandID = commandID;
            msgHdr.ErrorID = SAPI_ERROR.SAPI_ERROR_NO_ERROR;
            // Sizes count UTF-8 bytes, not characters. Example: "test:test" is 9 bytes, so
            // ParamsSize is 10, MessageSize 24 + 10 = 34 and the packet 8 + 34 = 42 bytes,
            // parameters filling 32-40. Empty parameters give ParamsSize 0 and a 32-byte packet.
            messageSize = Encoding.UTF8.GetBytes(parameters).Length;
            msgHdr.ParamsSize = (messageSize > 0) ? msgHdr.ParamsSize = messageSize + 1 : 0;
            msgHdr.Parameters = parameters;

            SAPIPacketHeader packetHdr = new SAPIPacketHeader();
            packetHdr.Signature = int.Parse(SAPI_SIGNATURE_ID, System.Globalization.NumberStyles.HexNumber);
            packetHdr.MessageSize = MSG_SIZE + ((msgHdr.ParamsSize > 0) ? msgHdr.ParamsSize : 0);

            //Prepare Step2 - Allocate packet for sending
            int packetSize = HEADER_SIZE + packetHdr.MessageSize;
            packetToBeSend = new byte[packetSize];

            //Prepare Step3 - Perform packet assembly
            System.Buffer.BlockCopy(BitConverter.GetBytes(packetHdr.Signature), 0, packetToBeSend, 0, INT_BYTE_SIZE); //4
            System.Buffer.BlockCopy(BitConverter.GetBytes(packetHdr.MessageSize), 0, packetToBeSend, INT_BYTE_SIZE, INT_BYTE_SIZE); //4

            System.Buffer.BlockCopy(BitConverter.GetBytes(msgHdr.HaderVersion), 0, packetToBeSend, HEADER_SIZE, INT_BYTE_SIZE); //8
            System.Buffer.BlockCopy(BitConverter.GetBytes(msgHdr.APIVersion), 0, packetToBeSend, 3 * INT_BYTE_SIZE, INT_BYTE_SIZE); //12
            System.Buffer.BlockCopy(BitConverter.GetBytes(msgHdr.MessageID), 0, packetToBeSend, 4 * INT_BYTE_SIZE, INT_BYTE_SIZE);  //16
            System.Buffer.BlockCopy(BitConverter.GetBytes(msgHdr.CommandID), 0, packetToBeSend, 5 * INT_BYTE_SIZE, INT_BYTE_SIZE);   //20
            System.Buffer.BlockCopy(BitConverter.GetBytes((int)msgHdr.ErrorID), 0, packetToBeSend, 3 * HEADER_SIZE, INT_BYTE_SIZE);  //24
            System.Buffer.BlockCopy(BitConverter.GetBytes(msgHdr.ParamsSize), 0, packetToBeSend, 7 * INT_BYTE_SIZE, INT_BYTE_SIZE);    //28

            // The size above counts UTF-8 bytes; the final byte stays zero as a terminator.
            var paramsByteArray = Encoding.UTF8.GetBytes(msgHdr.Parameters);
            System.Buffer.BlockCopy(paramsByteArray, 0, packetToBeSend, 4 * HEADER_SIZE, paramsByteArray.Length);    //32
        }

        /// <summary>
        /// Reads the buffer as starting at the message header: 0 header version, 4 API version, 8
        /// message ID, 12 command ID, 16 error, 20 parameter size, parameters from 24, then
        /// optionally a block count and blocks. Returns true only when the factory knows the
        /// command and its parameters parse.
        /// </summary>
        private bool ParseAndCreateSAPIParamsMsg(byte[] dataReceived, out ISAPIMsg sapiMsg)
        {
            sapiMsg = null;
            try
            {
                var dataBlocks = new List<DataBlockStructure>();
                // Fewer than 24 bytes cannot hold the message header; this rejection does not
                // trigger a resend.
                if (dataReceived == null || dataReceived.Length < MSG_SIZE)
                {
                    return false;
                }

                byte[] apiDataBA = new byte[4];
                byte[] msgDataBA = new byte[4];
                byte[] err = new byte[4];
                byte[] msgIDData = new byte[4];
                byte[] cmdIDData = new byte[4];
                byte[] paramSizeData = new byte[4];


                for (int i = 0; i < 4; i++)
                {
                    msgDataBA[i] = dataReceived[i];
                    apiDataBA[i] = dataReceived[i + 4];
                    msgIDData[i] = dataReceived[i + 8];
                    cmdIDData[i] = dataReceived[i + 12];
                    err[i] = dataReceived[i + 16];
                    paramSizeData[i] = dataReceived[i + 20];
                }

                var paramSize = BitConverter.ToInt32(paramSizeData, 0);
                // The size is bounded by the buffer length before allocating; a size that still
                // runs past the end throws in the copy below and reaches the catch, which resends.
                if(paramSize < 0 || paramSize > dataReceived.Length)
                {
                    return false;
                }

                var paramsData = new byte[paramSize];
                if (paramSize > 0)
                {
                    for (int i = 0; i < paramSize; i++)
                    {
                        paramsData[i] = dataReceived[MSG_SIZE + i];
                    }
                }

                //Perform Block Data Conversion....Parse Data Block Structure
                if (dataReceived.Length > paramSize + MSG_SIZE)
                {
                    // Bytes past the parameters start with a 4-byte block count; a count of zero
                    // or less adds no blocks.
                    byte[] noOfBlocksByteArr = new byte[4];
                    for (int i = 0; i < 4; i++)
                    {
                        noOfBlocksByteArr[i] = dataReceived[i + paramSize + MSG_SIZE];
                    }

                    int noOfBlocks = BitConverter.ToInt32(noOfBlocksByteArr, 0);

                    // ptr is the offset of the current block past the count; each block is a
                    // 4-byte type, a 4-byte size, then size bytes of data.
                    int ptr = 0;
                    if (noOfBlocks > 0)
                    {
                        for (int index = 0; index < noOfBlocks; index++)
                        {
                            var dataBlkStructure = new DataBlockStructure();

                            // Example: paramSize 10 puts the count at 34 and the first block at
                            // 38, with type at 38, size at 42 and data from 46; a 16-byte block
                            // yields 4 floats and moves ptr to 24, so the next block starts at 62.
                            int blockStart = paramSize + MSG_SIZE + 4 + ptr;
                            // A truncated block header, or a size running past the buffer, clears
                            // the sender queue and resends the last request.
                            if (blockStart + 8 > dataReceived.Length)
                            {
                                EmptyQueueAndPushPreviousMessage();
                                return false;
                            }

                            byte[] dataTypeByteArr = new byte[4];
                            byte[] sizeByteArr = new byte[4];
                            for (int i = 0; i < 4; i++)
                            {
                                dataTypeByteArr[i] = dataReceived[i + paramSize + MSG_SIZE + 4 + ptr];
                                sizeByteArr[i] = dataReceived[i + paramSize + MSG_SIZE + 8 + ptr];
                            }
                            int dataType = BitConverter.ToInt32(dataTypeByteArr, 0);
                            dataBlkStructure.Size = BitConverter.ToInt32(sizeByteArr, 0);
                            if (dataBlkStructure.Size < 0 || dataBlkStructure.Size > dataReceived.Length - blockStart - 8)
                            {
                                EmptyQueueAndPushPreviousMessage();
                                return false;
                            }

                            byte[] dataBA = new byte[dataBlkStructure.Size];
                            // Size / 4 truncates, so 1 to 3 trailing bytes of a block are copied
                            // but not converted to floats.
                            float[] floatValues = new float[dataBlkStructure.Size / 4];
                            for (int i = 0; i < dataBlkStructure.Size; i++)
                            {
                                dataBA[i] = dataReceived[i + paramSize + MSG_SIZE + 12 + ptr];
                            }
                            for (int i = 0; i < (dataBlkStructure.Size / 4); i++)
                            {
                                floatValues[i] = BitConverter.ToSingle(dataBA, 4 * i);
                            }
                            SAPI_DATA_TYPE sapiType;
                            // A block is kept only if Enum.TryParse accepts its type number;
                            // otherwise it is skipped, though ptr still advances past it.
                            if (!String.IsNullOrWhiteSpace(dataType.ToString()) && Enum.TryParse<SAPI_DATA_TYPE>(dataType.ToString(), out sapiType))
                            {
                                // Any value strictly between 0 and 0.00001, e.g. 0.000005, rejects
                                // the whole message without a resend; zero and negatives pass.
                                if(floatValues.Any(d=> d > 0 && d < 0.000010))
                                {
                                    //not an valid result
                                    return false;
                                }
                                dataBlkStructure.DataType = sapiType;
                                dataBlkStructure.Data = floatValues;
                                dataBlocks.Add(dataBlkStructure);
                            }
                            ptr += (dataBlkStructure.Size + 8);
                        }
                    }
                }

                SAPIMsgHeader messageHeader = new SAPIMsgHeader();
                messageHeader.APIVersion = BitConverter.ToInt32(apiDataBA, 0);
                messageHeader.HaderVersion = BitConverter.ToInt32(msgDataBA, 0);
                messageHeader.CommandID = BitConverter.ToInt32(cmdIDData, 0);
                messageHeader.ErrorID = (SAPI_ERROR)BitConverter.ToInt32(err, 0);
                messageHeader.MessageID = BitConverter.ToInt32(msgIDData, 0);
                messageHeader.ParamsSize = BitConverter.ToInt32(paramSizeData, 0);
                messageHeader.Parameters = Encoding.UTF8.GetString(paramsData);

                // A CommandID of -1 from the factory marks an unknown command, and such replies
                // are dropped.
                sapiMsg = SAPIMsgFactory.Create(messageHeader.CommandID);
                if (sapiMsg.CommandID == -1)
                {
                    return false;
                }

                bool validParams = sapiMsg.ParseParameters(messageHeader.Parameters);
                if (validParams)
                {
                    // Only get-data commands receive the decoded blocks; for other commands they
                    // are discarded.
                    ISAPICmdMeasGetData getDataCmd = sapiMsg as ISAPICmdMeasGetData;
                    if (getDataCmd != null)
                    {
                        getDataCmd.OutputBlocks.AddRange(dataBlocks);
                    }
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                // Any exception, such as an index past the end of a truncated buffer, clears the
                // queue and resends.
                EmptyQueueAndPushPreviousMessage();
                return false; //not able to parse data. So return.
            }
        }

        /// <summary>
        /// Requires _msrmtClient to be set; its callers run on received data, which only arrives
        /// after OpenSmaartComm.
        /// </summary>
        private void EmptyQueueAndPushPreviousMessage()
        {
            _msrmtClient.ClearSenderQueue();

            // CommandID defaults to 0, so before any send it is the null Message that prevents a
            // resend; a resend goes through SendSmaartRequest and therefore gets a new message ID.
            if (_lastSentMsg.CommandID >= 0 && _lastSentMsg.Message != null)
            {
                SendSmaartRequest(_lastSentMsg.CommandID, _lastSentMsg.Message);
            }
        }
    }

    /// <summary>
    /// Single mutable record shared by SendSmaartRequest and the resend path; each send overwrites
    /// it.
    /// </summary>
    internal class LastSentMsg
    {
        public int CommandID { get; set; }
        public ISAPIMsg Message { get; set; }
    }
}
