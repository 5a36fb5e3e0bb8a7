/*
 * Builds and shows a modal dialog whose view model is resolved as IRaygunDisclaimerViewModel.
 * BuildDialog resolves the view model and registers a callback with the grim reaper that releases
 * it back to the composition root. ShowDialog builds one and hands it to the window governor with
 * window options: shown in the taskbar, not resizable, and an icon loaded from assembly resources.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Foundation;
using Foundation.Interfaces;
using PMShell.Interfaces;

namespace PMShell.Factories
{
    public class CrashReporterOption : ICrashReporterOption
    {
        private readonly IGrimReaper _grimReaper;
        private readonly IWindowGovernor _windowGovernor;

        public CrashReporterOption(IGrimReaper grimReaper, IWindowGovernor windowGovernor)
        {
            GuardClause.Confirm("ShellViewModel constructor.", grimReaper, windowGovernor);
            _grimReaper = grimReaper;
            _windowGovernor = windowGovernor;
        }

        public IRaygunDisclaimerViewModel BuildDialog()
        {
            var singleApplicationModelWindow = PMCompositionRoot.Instance.Resolve(typeof(IRaygunDisclaimerViewModel), true) as IRaygunDisclaimerViewModel;

            // The callback passes whatever object it receives to PMCompositionRoot.Release.
            _grimReaper.SubscribeForFuneralInvitation(singleApplicationModelWindow, o => { PMCompositionRoot.Instance.Release(o); });

            return singleApplicationModelWindow;
        }

        private Dictionary<string, object> DialogOptions()
        {
            var options = new Dictionary<string, object>();
            options.Add("ShowInTaskbar", true);
            options.Add("ResizeMode", ResizeMode.NoResize);
            // Pack URI into the PMShell assembly's resources; renaming that assembly or
            // moving the image breaks the icon load.
            var imageUriStr = String.Format("pack://application:,,,/{0};component/" + "Resources/LargeIcons/Options.png", "PMShell");
            var image = new BitmapImage(new Uri(imageUriStr, UriKind.RelativeOrAbsolute));
            options.Add("Icon", image);
            return options;
        }

        // Shows the dialog...
        public void ShowDialog()
        {
            var singleApplicationModel = BuildDialog();

            // Each call builds a new view model and a new options dictionary, including a new
            // BitmapImage for the icon.
            _windowGovernor.ShowDialog(singleApplicationModel, null, DialogOptions());
        }
    }
}
