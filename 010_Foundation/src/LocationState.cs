/*
 * Holds one application-wide auto-locate flag and announces each change through the Caliburn.Micro
 * event aggregator.
 */
using Caliburn.Micro;

namespace Foundation
{
    public class LocatingState
    {
        #region Constructor
        private LocatingState()
        {
            // Resolved from the IoC container on first access to Instance, so the container must
            // be configured before then.
            _events = IoC.Get<IEventAggregator>();
        }
        #endregion
        #region StaticMemberVariables
        static LocatingState _instance;
        static bool _isAutoLocateOn;
        static IEventAggregator _events;
        #endregion
        #region Singleton Accessors
        public static LocatingState Instance
        {
            get
            {
                if(_instance == null) _instance = new LocatingState();
                return _instance;
            }
        }
        public bool IsAutoLocateOn
        {
            get { return _isAutoLocateOn; }
            set
            {
                // Publishes only on an actual change, so setting the same value twice sends one
                // message.
                if(_isAutoLocateOn != value)
                {
                    _isAutoLocateOn = value;
                    _events.Publish(new LocateStateChangedMessage());
                }
            }
        }
        #endregion
    }
    public class LocateStateChangedMessage
    {
        /// <summary>
        /// The message stores no state and reads the singleton when asked. A handler therefore sees
        /// the current value, which may differ from the value that triggered the message.
        /// </summary>
        public bool IsAutoLocateOn
        {
            get { return LocatingState.Instance.IsAutoLocateOn; }
        }
    }
}
