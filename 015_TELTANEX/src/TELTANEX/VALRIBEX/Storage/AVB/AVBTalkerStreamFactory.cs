/*
 * Creates AVB talker streams behind their interfaces. The concrete classes are private nested
 * types, so code outside this factory can only create them through these overloads.
 */
using Caliburn.Micro;

using Foundation;
using Foundation.Interfaces;

using TELTANEX.VALRIBEX.Storage.Interfaces;

namespace TELTANEX.VALRIBEX.Storage.AVB
{
    public partial class AVBTalkerStreamFactory
    {
        public static IHiQNetAVBTalkerStream Create(ushort version, StateVariable stream, StateVariable state, StateVariable presentationOffset, StateVariable streamName)
        {
            // The stream argument becomes the stream configuration state variable.
            return new HiQNetAVBTalkerStream(stream, state, presentationOffset, streamName);
        }

        public static INonHiQNetAVBTalkerStream Create(string deviceName, string streamName, string streamIDWithType, string[] inputs)
        {
            return new NonHiQNetAVBTalkerStream(deviceName, streamName, streamIDWithType, inputs);
        }
    }
}
