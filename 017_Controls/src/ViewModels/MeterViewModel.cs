/*
 * The abstract base for resource meter view models shown with ResourceMeterView. It declares every
 * display property as abstract, so derived classes compute the values. NotifyAllPropertyChange
 * raises a change for all eleven properties, letting a derived class refresh the whole view after
 * its data changes. The message and double-click handlers are empty virtual hooks. Subscription to
 * the event aggregator is left to derived classes.
 */
using System.Linq.Expressions;
using Caliburn.Micro;
using Foundation;
using Foundation.Extensions;
using Foundation.Interfaces;

namespace Controls.ViewModels
{
    [UseView("ResourceMeterView")]

    public abstract class MeterViewModel : ViewAware, IMeterViewModel, IHandle<WorkspaceChangedMessage>
    {
        public abstract bool IsResourceMeterVisible { get; }

        public abstract string SideMessage { get; }

        public abstract bool IsSideMessageVisible { get; }

        public abstract double PercentageValue { get; }

        public abstract bool IsProgressBarVisible { get; } 

        public abstract ResourceMeterState ResourceMeterState { get; }

        public abstract bool IsPercentageTextVisible { get; }

        public abstract string UserMessage { get; }       

        public abstract bool IsUserMessageVisible { get; }

        public abstract string MeterDisplayName { get; }

        public abstract bool IsMeterDisplayNameVisible { get; }

        /// <summary>
        /// Empty by default, so derived meters override it to react to workspace changes.
        /// </summary>
        public virtual void Handle(WorkspaceChangedMessage message){}

        public virtual void HandleDoubleClick(){}

        /// <summary>
        /// Raises every display property. The derived getters depend on each other (for example
        /// visibility on state), so raising only one could leave the view inconsistent.
        /// </summary>
        protected void NotifyAllPropertyChange()
        {
            NotifyOfPropertyChange(() => PercentageValue);
            NotifyOfPropertyChange(() => UserMessage);
            NotifyOfPropertyChange(() => SideMessage);
            NotifyOfPropertyChange(() => IsMeterDisplayNameVisible);
            NotifyOfPropertyChange(() => MeterDisplayName);
            NotifyOfPropertyChange(() => IsResourceMeterVisible);
            NotifyOfPropertyChange(() => IsUserMessageVisible);
            NotifyOfPropertyChange(() => IsProgressBarVisible);
            NotifyOfPropertyChange(() => IsPercentageTextVisible);
            NotifyOfPropertyChange(() => IsSideMessageVisible);
            NotifyOfPropertyChange(() => ResourceMeterState);
        }
}
}
