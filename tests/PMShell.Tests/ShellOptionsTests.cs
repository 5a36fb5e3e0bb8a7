using System;
using System.IO;
using System.Reflection;
using Caliburn.Micro;
using EventLog;
using Foundation.Interfaces;
using NUnit.Framework;
using PMShell.Options;
using TELTANEX.VALRIBEX.Storage;
using Utilities;

namespace PMShell.Tests
{
    /// <summary>
    /// The application options as the program's start makes them: the preferences container and the
    /// options dialog from the composition root, over the preferences file in the common data folder.
    /// </summary>
    [TestFixture]
    public class ShellOptionsTests
    {
        private string _file;
        private byte[] _kept;
        private Func<Type, string, object> _getInstance;
        private ILogPrefs _logPrefs;

        [SetUp]
        public void KeepThePreferencesFile()
        {
            _file = Path.Combine(System.Windows.Forms.Application.CommonAppDataPath, TeltaNexApplication.GetAppPreferencesFileName);
            _kept = File.Exists(_file) ? File.ReadAllBytes(_file) : null;
            // Each test starts as on a machine where the program never ran.
            File.Delete(_file);
            _getInstance = IoC.GetInstance;
            _logPrefs = TeltaNexLog.Preferences;
        }

        [TearDown]
        public void PutThePreferencesFileBack()
        {
            PMCompositionRoot.DestroyInstance();
            IoC.GetInstance = _getInstance;
            TeltaNexLog.Preferences = _logPrefs;
            if (_kept != null)
                File.WriteAllBytes(_file, _kept);
            else
                File.Delete(_file);
        }

        /// <summary>
        /// A start of the program under the given instance name: the name's mutex stays claimed for
        /// the rest of this process, so a new name stands for a start in a new process.
        /// </summary>
        private static IPMSupportOptions Start(string instanceName)
        {
            var root = PMCompositionRoot.Instance;
            TeltaNexApplication.AppName = instanceName;
            IoC.GetInstance = (type, key) => PMCompositionRoot.Instance.Resolve(type, false);
            var options = (IPMSupportOptions)root.Resolve(typeof(IPMSupportOptions), false);
            TeltaNexLog.Preferences = options.Prefs.LogPrefs;
            return options;
        }

        [Test]
        public void AnAddressAcceptedWithOkAfterTheEmailPageIsInUseAtTheNextStart_AnInstanceBesideItNegotiatesAnother()
        {
            var options = Start("first " + Guid.NewGuid());
            var dialog = (OptionsDialogViewModel)PMCompositionRoot.Instance.Resolve(typeof(OptionsDialogViewModel), false);
            // Opening the dialog takes this copy; its first page holds WPF types.
            var opened = new PMPreferences();
            opened.Copy(options.PMPrefs);
            typeof(OptionsDialogViewModel).GetField("_prefs", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dialog, opened);
            dialog.DisplayEventLogMessaging();
            // As the Network page's HiQnet address field sets it.
            options.Prefs.AppIQNetAddrInfo = 4321;
            dialog.AcceptUserPreferences();
            PMCompositionRoot.DestroyInstance();

            string next = "next " + Guid.NewGuid();
            Assert.That(Start(next).Prefs.AppIQNetAddrInfo, Is.EqualTo(4321));
            PMCompositionRoot.DestroyInstance();
            Assert.That(Start(next).Prefs.AppIQNetAddrInfo, Is.Not.EqualTo(4321));
        }
    }
}
