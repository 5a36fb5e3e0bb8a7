using System.Net;
using Foundation.Interfaces;

namespace Measurement.Messages
{
    /// <summary>
    /// The session with the measurement application: UDP discovery of the application, and the TCP
    /// connection that carries the request messages and their replies.
    /// </summary>
    public interface ISAPIConnectionManager
    {
        bool IsSmaartConnectionActive { get; }
        void SendBroadcastMessage();
        void StopBroadcastResponseListener();
        bool OpenSmaartComm(IPAddress endPoint, int portNumber, int timeoutInterval);
        bool SendSmaartRequest(int commandID, ISAPIMsg sapiMsg, bool forced = false);
        void CloseSmaartComm();
    }
}
