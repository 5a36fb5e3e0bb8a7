/*
 * Delivers state-variable change events to subscribed handlers on the thread of the supplied
 * ISynchronizeInvoke. Subscriptions live in a map from each StateVariable to its set of handlers,
 * and a variable's SvChanged event is hooked once, when its first handler arrives. Subscribe and
 * unsubscribe are marshalled with Invoke, while change events are posted with BeginInvoke, so the
 * map is only touched on the marshaller's thread. A RemovedFromParent change is treated as the
 * final event for a variable: its handlers run, then the event is unhooked and its entry dropped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Foundation;
using Foundation.Interfaces;
using Utilities.Tools;

namespace TELTANEX.VALRIBEX.Storage
{
    public class StateVariableChangedNotificationService : IStateVariableChangedNotificationService, ISVNotificationProvider
    {
        /// <summary>
        /// Handlers are held in a HashSet, so subscribing the same handler twice to one variable
        /// stores it once.
        /// </summary>
        private Dictionary<StateVariable, HashSet<StateVariableChangeHandler>> _svsToHandlerMap;
        private ISynchronizeInvoke _marshaller;

        public StateVariableChangedNotificationService(ISynchronizeInvoke marshaller)
        {
            _svsToHandlerMap = new Dictionary<StateVariable, HashSet<StateVariableChangeHandler>>();
            _marshaller = marshaller;
        }

        public void SubscribeForGuiThreadSvChangeNotification(IDeviceStateVariable stateVariable,
                                                              StateVariableChangeHandler handler)
        {
            if (_marshaller.InvokeRequired)
            {
                // Invoke blocks until the subscription is recorded, so it is in place when the
                // call returns.
                _marshaller.Invoke(new Action<IDeviceStateVariable, StateVariableChangeHandler>(MarshalledSubscribe), new object[] {stateVariable, handler});
            }
            else
            {
                MarshalledSubscribe(stateVariable, handler);
            }
        }

        private void MarshalledSubscribe(IDeviceStateVariable stateVariable, StateVariableChangeHandler handler)
        {
            StateVariable castedStateVariable = stateVariable as StateVariable;
            if (castedStateVariable != null)
            {
                if (!_svsToHandlerMap.ContainsKey(castedStateVariable))
                {
                    // Hooked only for a variable not yet in the map, so each variable raises into
                    // this service once, however many handlers it has.
                    castedStateVariable.SvChanged += castedStateVariable_SvChanged;
                }
                _svsToHandlerMap.AddToSetInDictionary(castedStateVariable, handler);
            }
            else
            {
                TelnetLog.Fail("Cannot provide notification for items that aren't true StateVariables");
            }
        }

        private void castedStateVariable_SvChanged(object sender, StateVariable stateVariable, eSvChangeType changeType)
        {
            if (_marshaller.InvokeRequired)
            {
                // BeginInvoke does not wait, so the thread raising the change is not held up by
                // the handlers.
                _marshaller.BeginInvoke(new Action<object, StateVariable, eSvChangeType>(MarshalledChangeNotification), new object[] { sender, stateVariable, changeType });
            }
            else
            {
                MarshalledChangeNotification(sender, stateVariable, changeType);
            }
        }

        private void MarshalledChangeNotification(object sender, StateVariable stateVariable, eSvChangeType changeType)
        {
            if (_svsToHandlerMap.ContainsKey(stateVariable))
            {
                // A copy of the set is iterated so handlers may subscribe or unsubscribe while
                // being called.
                foreach (var handler in _svsToHandlerMap[stateVariable].ToList())
                {
                    handler(sender, stateVariable, changeType);
                }
                // The map is checked again because the handlers just run may have changed it.
                if (changeType.Equals(eSvChangeType.RemovedFromParent) &&
                    _svsToHandlerMap.ContainsKey(stateVariable))
                {
                    //We have finished processing the last change event we will ever receive
                    stateVariable.SvChanged -= castedStateVariable_SvChanged;
                    _svsToHandlerMap.Remove(stateVariable);
                }
            }
            else
            {
                TelnetLog.Fail("Unexpected State Variable change event.");
            }
        }

        public void UnsubscribeForSvChangeNotification(IDeviceStateVariable stateVariable,
                                                       StateVariableChangeHandler handler)
        {
            if (_marshaller.InvokeRequired)
            {
                _marshaller.Invoke(new Action<IDeviceStateVariable, StateVariableChangeHandler>(MarshalledUnsubscribe), new object[] { stateVariable, handler });
            }
            else
            {
                MarshalledUnsubscribe(stateVariable, handler);
            }
        }

        private void MarshalledUnsubscribe(IDeviceStateVariable stateVariable, StateVariableChangeHandler handler)
        {
            StateVariable castedStateVariable = stateVariable as StateVariable;
            if (castedStateVariable != null)
            {
                _svsToHandlerMap.RemoveFromSetInDictionary(castedStateVariable, handler);
                // The event is unhooked only once the map no longer holds an entry for the
                // variable; a non-StateVariable is ignored here without a report.
                if (!_svsToHandlerMap.ContainsKey(castedStateVariable))
                    castedStateVariable.SvChanged -= castedStateVariable_SvChanged;
            }
        }
    }
}
