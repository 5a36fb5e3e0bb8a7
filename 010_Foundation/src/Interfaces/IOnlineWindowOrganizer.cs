/*
 * Hides and shows online windows, singly or all at once, and reports whether hiding mode is active
 * or a given window is being hidden.
 */
using System;

namespace Foundation.Interfaces
{
    public interface IOnlineWindowOrganizer
    {
        void HideOnlineWindows();
        void HideOnlineWindow(IWindowViewModel windowViewModel);
        void ShowOnlineWindows();
        Boolean IsInWindowHidingMode { get; }
        Boolean IsWindowBeingHidden(IWindowViewModel window);
    }
}
