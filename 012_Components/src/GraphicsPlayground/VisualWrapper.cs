using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace GraphicsPlayground
{
    /// <summary>
    /// A framework element that shows one visual, for example a HostVisual whose content is drawn
    /// on another thread.
    /// </summary>
    public class VisualWrapper : FrameworkElement
    {
        private Visual _child;

        public Visual Child
        {
            get { return _child; }
            set
            {
                if (_child != null)
                    RemoveVisualChild(_child);
                _child = value;
                if (_child != null)
                    AddVisualChild(_child);
            }
        }

        protected override int VisualChildrenCount
        {
            get { return _child != null ? 1 : 0; }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (_child != null && index == 0)
                return _child;
            throw new ArgumentOutOfRangeException("index");
        }
    }

    /// <summary>
    /// The one choice a threaded visual makes about the dispatcher it draws on.
    /// </summary>
    public interface IDispatcherChoices
    {
        void CreateNewDispatcher();
        void CreateNewDispatcherWithNotification(Action<Dispatcher, DispatcherTimer> dispatcherIsFinishedCallback);
        void UseExistingDispatcher(Dispatcher existingDispatcher, DispatcherTimer existingTimer);
    }
}
