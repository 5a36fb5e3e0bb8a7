using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TELTANEX.VALRIBEX.Storage
{
    /// <summary>
    /// The direction of a device channel.
    /// </summary>
    public enum eChannelType
    {
        Input,
        Output
    }

    /// <summary>
    /// One input or output channel of a device, as the node manager's channel table lists it.
    /// Channels are numbered from 1 within their type.
    /// </summary>
    public class Channel
    {
        public Channel(int number, eChannelType type, string name = null)
        {
            Number = number;
            Type = type;
            Name = name ?? (type == eChannelType.Output ? "Output " : "Input ") + number;
        }

        public int Number { get; private set; }

        public eChannelType Type { get; private set; }

        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The channels of a device in table order.
    /// </summary>
    public class ChannelTable : IEnumerable<Channel>
    {
        private readonly List<Channel> _channels = new List<Channel>();

        public IList<Channel> Collection
        {
            get { return _channels; }
        }

        public int Count
        {
            get { return _channels.Count; }
        }

        /// <summary>
        /// The channel with that number and type; null when the device has none.
        /// </summary>
        public Channel this[int number, eChannelType type]
        {
            get { return _channels.FirstOrDefault(c => c.Number == number && c.Type == type); }
        }

        public void Add(Channel channel)
        {
            _channels.Add(channel);
        }

        public void Clear()
        {
            _channels.Clear();
        }

        public IEnumerator<Channel> GetEnumerator()
        {
            return _channels.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
