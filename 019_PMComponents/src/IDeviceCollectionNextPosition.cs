/*
 * Contract returning a WPF Point for placing a device described by an untyped object.
 */
using System.Windows;

namespace PMComponents
{
    public interface IDeviceCollectionNextPosition
    {
        Point NextPosition(object deviceInfo);
    }
}
