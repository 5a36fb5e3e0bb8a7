using System;
using System.Collections.Generic;
using System.ComponentModel;
using Foundation.Interfaces;

namespace Utilities
{
    /// <summary>
    /// How a <see cref="UnitSync{T}"/> starts: its first value, the tag handed to converters and
    /// handlers, what is told of each change (old value, new value, tag), and the condition a new
    /// value must meet.
    /// </summary>
    public class SyncSettings<T>
    {
        public T InitialValue { get; set; }
        public Action<T, T, object> ValueChanged { get; set; }
        public object Tag { get; set; }
        public SyncGuardCondition<T> GuardCondition { get; set; }
    }

    /// <summary>
    /// One value kept the same in several places (e.g. a panel's name in the gallery, the
    /// designer and the panel model). Setting it tells its handler and passes the value on to every
    /// sync that listens to it, through that link's converter. A sync set to the value it holds
    /// does nothing, so links both ways come to rest.
    /// </summary>
    public class UnitSync<T> : IListeningUnitSync<T>
    {
        private readonly Action<T, T, object> _valueChanged;
        private readonly SyncGuardCondition<T> _guardCondition;
        private readonly Dictionary<object, Action<T>> _listeners = new Dictionary<object, Action<T>>();
        private T _value;

        public UnitSync(SyncSettings<T> settings)
        {
            _value = settings.InitialValue;
            _valueChanged = settings.ValueChanged;
            _guardCondition = settings.GuardCondition;
            Tag = settings.Tag;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public object Tag { get; set; }

        public T Value
        {
            get { return _value; }
        }

        public T SettableValue
        {
            get { return _value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value) || !CanSetValue(value))
                    return;
                T oldValue = _value;
                _value = value;
                if (_valueChanged != null)
                    _valueChanged(oldValue, value, Tag);
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Value"));
                    PropertyChanged(this, new PropertyChangedEventArgs("SettableValue"));
                }
                foreach (Action<T> pass in new List<Action<T>>(_listeners.Values))
                    pass(value);
            }
        }

        public bool CanSetValue(T newValue)
        {
            bool isFalseByGlobalCondition;
            return CanSetValue(newValue, out isFalseByGlobalCondition);
        }

        public bool CanSetValue(T newValue, out bool isFalseByGlobalCondition)
        {
            isFalseByGlobalCondition = false;
            return _guardCondition == null || _guardCondition(newValue, Tag, out isFalseByGlobalCondition);
        }

        public void BroadcastTo(IListeningUnitSync<T> listeningSync, SyncConverter<T, T> converter = null)
        {
            BroadcastTo<T>(listeningSync, converter ?? ((v, tag) => v));
        }

        public void BroadcastTo<OtherType>(IListeningUnitSync<OtherType> listeningSync, SyncConverter<T, OtherType> converter)
        {
            _listeners[listeningSync] = v => listeningSync.SettableValue = converter(v, Tag);
        }

        public void StopBroadcastingTo<OtherType>(IListeningUnitSync<OtherType> otherSync)
        {
            _listeners.Remove(otherSync);
        }

        public void ListenAndBroadcastTo(IListeningUnitSync<T> otherSync)
        {
            ListenTo(otherSync);
            BroadcastTo(otherSync);
        }

        public void ListenAndBroadcastTo<OtherType>(IListeningUnitSync<OtherType> otherSync,
                                                    SyncConverter<T, OtherType> convertTo,
                                                    SyncConverter<OtherType, T> convertFrom)
        {
            ListenTo(otherSync, convertFrom);
            BroadcastTo(otherSync, convertTo);
        }

        public void ListenTo(IBroadcastingUnitSync<T> otherSync, SyncConverter<T, T> converter = null)
        {
            otherSync.BroadcastTo(this, converter);
        }

        public void ListenTo<OtherType>(IBroadcastingUnitSync<OtherType> otherSync, SyncConverter<OtherType, T> converter)
        {
            otherSync.BroadcastTo(this, converter);
        }

        public void StopListeningTo<OtherType>(IBroadcastingUnitSync<OtherType> otherSync)
        {
            otherSync.StopBroadcastingTo(this);
        }
    }
}
