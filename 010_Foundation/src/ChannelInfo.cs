namespace Foundation
{
    /// <summary>
    /// One channel of a stream: its name and its index in the stream.
    /// </summary>
    public class ChannelInfo
    {
        public ChannelInfo(string name, int channelIndex)
        {
            Name = name;
            ChannelIndex = channelIndex;
        }

        public string Name { get; set; }
        public int ChannelIndex { get; set; }
    }
}
