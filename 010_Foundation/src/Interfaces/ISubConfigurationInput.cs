/*
 * A subconfiguration input that also receives signals and sends an XML element signal by output
 * number.
 */
using System.Xml.Linq;
using Utilities;

namespace Foundation.Interfaces
{
    public interface ISubConfigurationInput : ISubConfigurationIO, IReceiverObject
    {
        void SendSignalToSubConfigInput(int outputNumber, XElement elem);
    }
}
