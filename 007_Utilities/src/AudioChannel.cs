using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Foundation;
using Foundation.Interfaces;

namespace Utilities
{
    /// <summary>
    ///     This will be the base for all the audio channels
    /// </summary>
    public abstract class AudioChannel : IAudioChannel
    {
        #region Fields

        protected const string AUDIO_CHANNEL = "AudioChannel";
        private const string CHANNEL_KEY = "ChannelKey";
        private const string NAME = "Name";
        private const string DEVICE_NAME = "ParentName";
        private const string CHANNEL_NUMBER = "ChannelNumber";
        private const string MY_PO_NAME = "MyPOName";
        protected object _parent;
        protected string _deviceName;
        private Guid _key;
        private EventHandler<AudioChannelRoutingChanged> _routingChanged;

        #endregion

        public abstract object Clone();

        #region Ctor\Finalizer

        /// <summary>
        /// Every instance registers itself in the static undo store under a new key as soon as it
        /// is created. Because the static dictionary holds a strong reference, the finalizer cannot
        /// run while the entry is still there.
        /// </summary>
        public AudioChannel()
        {
            _key = Guid.NewGuid();
            lock (_undoStore)
            {
                _undoStore[_key] = this;
            }
        }

        ~AudioChannel()
        {
            Dispose();
        }

        /// <summary>
        /// Removes this channel's entry from the shared store. It is safe to call more than once,
        /// because a missing key is checked for first.
        /// </summary>
        public virtual void Dispose()
        {
            lock (_undoStore)
            {
                AudioChannel stored;
                if (_undoStore.TryGetValue(_key, out stored) && stored == this)
                {
                    _undoStore.Remove(_key);
                }
            }
        }

        #endregion Ctor\Finalizer

        #region Properties

        public Guid Key
        {
            get { return _key; }
        }

        /// <summary>
        ///     Name of the audio channel.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        ///     Number of the channel in the parent audio device.
        /// </summary>
        public int ChannelNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Parent of this Channel.  Usually a physical object,
        /// the audio device which contains it (AVB device)
        /// </summary>
        public virtual object Parent
        {
            get { return _parent; }
        }

        /// <summary>
        ///     Name of the audio device that contains this channel.
        /// </summary>
        public string DeviceName
        {
            get { return _deviceName; }
            set { _deviceName = value; }
        }

        #endregion Properties

        #region Events

        /// <summary>
        ///     This event gets raised whenever a channel is routed or unrouted.  The
        ///     origin channel of the event is this ref.
        /// </summary>
        public event EventHandler<AudioChannelRoutingChanged> RoutingChanged
        {
            add
            {
                EventHandler<AudioChannelRoutingChanged> handler2;
                EventHandler<AudioChannelRoutingChanged> current = this._routingChanged;

                
                // Lock-free subscribe. It builds the combined delegate and publishes it only if
                // the field still holds the value read; if another thread changed it in between,
                // it retries with the newer value.
                do
                {
                    handler2 = current;
                    EventHandler<AudioChannelRoutingChanged> value2 =
                        (EventHandler<AudioChannelRoutingChanged>)
                         Delegate.Combine(handler2, value);
                    current = System.Threading.Interlocked.CompareExchange
                         <EventHandler<AudioChannelRoutingChanged>>
                         (ref this._routingChanged, value2, handler2);
                }
                while ((current as object) != (handler2 as object));
            }
            remove
            {
                EventHandler<AudioChannelRoutingChanged> handler2;
                EventHandler<AudioChannelRoutingChanged> current = this._routingChanged;

                // Same compare-and-swap retry loop as add, so unsubscribe never loses a concurrent
                // change.
                do
                {
                    handler2 = current;
                    EventHandler<AudioChannelRoutingChanged> value2 =
                        (EventHandler<AudioChannelRoutingChanged>)
                         Delegate.Remove(handler2, value);
                    current = System.Threading.Interlocked.CompareExchange
                         <EventHandler<AudioChannelRoutingChanged>>
                         (ref this._routingChanged, value2, handler2);
                }
                while ((current as object) != (handler2 as object));
            }
        }

        #endregion Events

        #region ILinqXml Members
        /// <summary>
        /// Method to convert from xml to this object.
        /// </summary>
        /// <param name="r"></param>
        public virtual void FromXml(XElement r)
        {
            // Elements with any other name are ignored silently and leave the object unchanged. A
            // missing channel number or key attribute makes .Value throw, and a non-numeric channel
            // number makes int.Parse throw.
            if (r.Name == AUDIO_CHANNEL)
            {
                Name = (string)r.Attribute(NAME);

                DeviceName = (string)r.Attribute(DEVICE_NAME);
                ChannelNumber = int.Parse(r.Attribute(CHANNEL_NUMBER).Value);
                lock (_undoStore)
                {
                    // The entry is taken out under the old key before the key may change, and put back
                    // under the final key afterwards. Without this, a stale entry would be left
                    // pointing at this object.
                    _undoStore.Remove(_key);
                    // When a copy is being created, the fresh key from construction is kept. This
                    // stops the copy from taking over the original's store entry.
                    if (!DeserializationGlobalService.Coordinator.CreatingCopy)
                    {
                        _key = Guid.Parse(r.Attribute(CHANNEL_KEY).Value);
                    }
                    _undoStore[_key] = this;
                }
            }
        }
        #endregion

        #region IXmlSerializable Members
        /// <summary>
        /// Convert this object to xml.
        /// </summary>
        /// <returns></returns>
        public virtual XElement ToXml()
        {
            XElement ret = new XElement(AUDIO_CHANNEL);
            ret.SetAttributeValue(NAME, this.Name);
            ret.SetAttributeValue(CHANNEL_KEY, _key.ToString());
            ret.SetAttributeValue(DEVICE_NAME, DeviceName);
            ret.SetAttributeValue(CHANNEL_NUMBER, ChannelNumber.ToString());

            // The parent name is written only when the parent is INameable. FromXml never reads
            // this attribute back.
            INameable parentInfo = Parent as INameable;
            if (parentInfo != null)
                ret.SetAttributeValue(MY_PO_NAME, parentInfo.Name);
            return ret;
        }
        /// <summary>
        /// Convert to xml using a Text Writer
        /// </summary>
        /// <param name="w"></param>
        public void ToXml(System.Xml.XmlTextWriter w)
        {
            XElement r = this.ToXml();
            r.WriteTo(w);
        }

        /// <summary>
        /// Convert from xml using a Text Reader
        /// </summary>
        /// <param name="r"></param>
        public void FromXml(System.Xml.XmlTextReader r)
        {
            // Steps past one node, such as the declaration, if the reader is not already on the
            // channel element. Only a single Read is done.
            if (r.Name != AUDIO_CHANNEL)
                r.Read();
            XElement root = XElement.Load(r.ReadSubtree());
            FromXml(root);
        }
        #endregion

        #region IHaveUndoStore Members

        /// <summary>
        /// Lookup order: this key first, then any stored channel with the same number, name, device
        /// name and parent name. If neither is found, this instance is returned. The match is
        /// skipped whenever either parent is not INameable.
        /// </summary>
        public object GetFromUndoStore()
        {
            lock (_undoStore)
            {
                if (_undoStore.ContainsKey(_key))
                {
                    return _undoStore[_key];
                }
                // there might be a stored audio channel that is equal to this channel
                // if this channel is in the undo store itself we go on this.
                AudioChannel matchChannel = _undoStore.Values.FirstOrDefault((c) =>
                {
                    INameable parentOfAudioObject = c.Parent as INameable;
                    INameable parentOfThis = Parent as INameable;
                    return parentOfAudioObject != null && parentOfThis != null &&
                            c.ChannelNumber == ChannelNumber &&
                            string.Equals(c.Name, Name) &&
                            string.Equals(c.DeviceName, DeviceName) &&
                            string.Equals(parentOfAudioObject.Name, parentOfThis.Name);
                }
                );
                if(matchChannel != null)
                {
                    return matchChannel;
                }
                return this;
            }
        }

        // Keep track of our channels by key.

        protected static Dictionary<Guid, AudioChannel> _undoStore = new Dictionary<Guid, AudioChannel>();
        #endregion

        /// <summary>
        /// Raise the RoutingChanged event for this audio channel.
        /// </summary>
        /// <param name="args"></param>
        protected void RaiseRoutingChangeEvent(AudioChannelRoutingChanged args)
        {
            // The delegate is read twice. If a handler unsubscribes on another thread between the
            // check and the call, the second read can be null.
            if (_routingChanged != null)
               _routingChanged(this, args);
        }
    }
}
