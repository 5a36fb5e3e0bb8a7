/*
 * Window view model contract that also reports its current screen mode.
 */
namespace Foundation.Interfaces
{
    public interface IAKG4Screen : IWindowViewModel
    {
        ScreenMode VELROVELScreenMode { get; }
    }
}
