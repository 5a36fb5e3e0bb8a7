/*
 * Loads a panel type's gallery image from the application assembly's LargeIcons resources,
 * creating a new bitmap on every call.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Foundation;
using Foundation.Interfaces;

namespace ControlPanels
{
    /// <summary>
    /// The gallery image of each kind of custom panel.
    /// </summary>
    public static class CcpTypeHelper
    {
        public static ImageSource GetImage(CustomPanelTypes panelType)
        {
            // The enum name forms the file name, as in "Foo Panel.png".
            string uri = string.Format("pack://application:,,,/{0};component/Resources/LargeIcons/{1} Panel.png",
                TeltaNexStrings.AppAssemblyName, panelType);
            return new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
        }
    }
}
