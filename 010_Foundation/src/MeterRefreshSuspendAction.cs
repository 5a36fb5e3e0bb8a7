/*
 * Publishes a disable-window event when the suspension is created and the matching enable event in
 * FinalDispose, both through the injected aggregator.
 */
using System;
using Caliburn.Micro;
using Foundation.Events;
using System.Diagnostics;

namespace Foundation
{
    [Serializable]
    public class MeterRefreshSuspendAction : SuspendAction
    {
        private IEventAggregator _events;
        public MeterRefreshSuspendAction(IEventAggregator events) : base(SuspendActionType.MAIN_WINDOW_METER_REFRESH) 
        {
            // Rejected before anything is published, since both the constructor and FinalDispose
            // publish through this aggregator.
            if (events == null)
            {
                Debug.WriteLine("Constructor must have non null events aggregator");
                throw new ArgumentNullException("MeterRefreshSuspendAction constructor");
            }
            _events = events;
            _events.Publish(new SystemEvents(SystemAction.DisableWindow));
        }
        public override void FinalDispose() 
        { 
            _events.Publish(new SystemEvents(SystemAction.EnableWindow));
            base.FinalDispose(); 
        }
    }
}
