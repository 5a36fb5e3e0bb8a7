/*
 * Declares an empty class with only a parameterless constructor and no members.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Interop;

namespace PMComponents.ViewModels
{
    public class VenueShellDeviceElement
    {
        public VenueShellDeviceElement()
        {
        }
    }


}
