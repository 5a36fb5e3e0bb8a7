using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Foundation.Interfaces;

namespace Venue
{
    /// <summary>
    /// Keeps a serialized copy of an object; every GetState gives a new copy of the object as it
    /// was when SetState was called.
    /// </summary>
    public class SerializableMemento : IMemento
    {
        private byte[] _state;

        public object GetState()
        {
            if (_state == null)
            {
                return null;
            }
            using (var stream = new MemoryStream(_state))
            {
                return new BinaryFormatter().Deserialize(stream);
            }
        }

        public void SetState(object state)
        {
            if (state == null)
            {
                _state = null;
                return;
            }
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, state);
                _state = stream.ToArray();
            }
        }
    }
}
