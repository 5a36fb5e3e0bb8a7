/*
 * Channel view model that adds to the channel base a read-only playing flag, an RTA rectangle
 * array, a WPF mouse-down handler for delay, FindDelay and RefreshProperties.
 */
using System.Drawing;
using System.Windows.Input;

namespace Foundation.Interfaces
{
    public interface IMeasurementParamViewModel : IMeasurementChannelBase, System.IDisposable
    {
        bool IsPlaying { get; }
        RectangleF[] RTAGraphData { get; set; }

        void Delay_OnMouseDown(object sender, MouseButtonEventArgs e);
        void FindDelay();
        void RefreshProperties();
    }
}
