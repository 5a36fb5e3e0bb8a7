/*
 * Surface meter view model with a fade countdown that can be started, restarted or stopped, a pin
 * toggle, and mouse enter, leave and left-button-down handlers.
 */
using System.Windows.Input;

namespace Foundation.Interfaces
{
	public interface IQSurfaceDynamicMeterViewModel : IQSurfaceControlViewModel
	{
      void StartOrRestartFadeCountdown();
      void StopFadeCountdown();
      void TogglePinned();

      void OnMouseEnter(MouseEventArgs e);
      void OnMouseLeave(MouseEventArgs e);
      void OnMouseLeftButtonDown(MouseButtonEventArgs e);
	}
}
