using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Caliburn.Micro;
using EventLog;
using Foundation;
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
        private FormTypes _deviceFormDisplayMode;

        [SetUp]
        public void KeepThePreferencesFile()
        {
            _file = Path.Combine(System.Windows.Forms.Application.CommonAppDataPath, TeltaNexApplication.GetAppPreferencesFileName);
            _kept = File.Exists(_file) ? File.ReadAllBytes(_file) : null;
            // Each test starts as on a machine where the program never ran.
            File.Delete(_file);
            _getInstance = IoC.GetInstance;
            _logPrefs = TeltaNexLog.Preferences;
            _deviceFormDisplayMode = TeltaNexApplication.DeviceFormDisplayMode;
        }

        [TearDown]
        public void PutThePreferencesFileBack()
        {
            PMCompositionRoot.DestroyInstance();
            IoC.GetInstance = _getInstance;
            TeltaNexLog.Preferences = _logPrefs;
            TeltaNexApplication.DeviceFormDisplayMode = _deviceFormDisplayMode;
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

        /// <summary>
        /// An options page as its view shows it: the view's loading (WPF) loads the page.
        /// </summary>
        private static T Loaded<T>(IOptionsPage page)
        {
            page.GetType().GetMethod("OnViewLoaded", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { null });
            return (T)page;
        }

        /// <summary>
        /// Runs the step, answering each message box it shows No (or its only button); returns their captions.
        /// </summary>
        private static List<string> AnsweringNo(System.Action step)
        {
            var shown = new List<string>();
            EventHandler answer = (sender, e) =>
            {
                var box = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.DialogResult == DialogResult.None);
                if (box == null)
                    return;
                shown.Add(box.Text);
                box.Controls.OfType<Button>().OrderBy(b => b.Text.Replace("&", "") == "No" ? 0 : 1).First().PerformClick();
            };
            Application.Idle += answer;
            try
            {
                step();
            }
            finally
            {
                Application.Idle -= answer;
            }
            return shown;
        }

        [Test]
        public void EmptyEmailFieldsKeepTheDialogOpen_AnAddressAndRecycleAcceptedWithOkAreInUseAtTheNextStart_AnInstanceBesideItNegotiatesAnotherAddress()
        {
            var options = Start("first " + Guid.NewGuid());
            var dialog = (OptionsDialogViewModel)PMCompositionRoot.Instance.Resolve(typeof(OptionsDialogViewModel), false);
            // Opening the dialog takes this copy; its first page holds WPF types.
            var opened = new PMPreferences();
            opened.Copy(options.PMPrefs);
            typeof(OptionsDialogViewModel).GetField("_prefs", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dialog, opened);
            // Holds the dialog as its window does (WPF): the dialog's closing leaves it empty.
            var window = new Conductor<object>();
            window.ActivateItem(dialog);
            dialog.DisplayWindowSettings();
            Loaded<WindowSettingsViewModel>(dialog.CurrentPage).RecycleDevicePanel = true;
            dialog.DisplayEventLogMessaging();
            var email = Loaded<EventLogMessagingViewModel>(dialog.CurrentPage);
            // As the Network page's HiQnet address field sets it.
            options.Prefs.AppIQNetAddrInfo = 4321;
            // Send Email ticked with the fields untouched, then OK: the warnings, each answered No,
            // and the dialog stays open.
            Assert.That(AnsweringNo(() => { email.SendEmail = true; dialog.AcceptUserPreferences(); }),
                Is.EqualTo(Enumerable.Repeat("Email Configuration Warning", 3)));
            Assert.That(window.ActiveItem, Is.SameAs(dialog));
            dialog.AcceptUserPreferences();
            Assert.That(window.ActiveItem, Is.Null);
            PMCompositionRoot.DestroyInstance();

            string next = "next " + Guid.NewGuid();
            Assert.That(Start(next).Prefs.AppIQNetAddrInfo, Is.EqualTo(4321));
            var windows = ((IPreferencesSettingsFactory)PMCompositionRoot.Instance.Resolve(typeof(IPreferencesSettingsFactory), false)).CreateSettings(SettingsType.WindowSettings);
            Assert.That(Loaded<WindowSettingsViewModel>(windows).RecycleDevicePanel, Is.True);
            PMCompositionRoot.DestroyInstance();
            Assert.That(Start(next).Prefs.AppIQNetAddrInfo, Is.Not.EqualTo(4321));
        }

        [Test]
        public void TheWarningsDialogOpenedAgainOverAnotherPriorityAcceptsThatPriority()
        {
            var dialog = new CustomizeWarningsDialogViewModel();
            dialog.UserOptions = WarningOptions.HighPriority;
            // Opened again (the dialog is a singleton) over preferences holding another priority.
            dialog.UserOptions = WarningOptions.MediumPriority;
            dialog.AcceptCustomizedWarnings();
            Assert.That(dialog.UserOptions, Is.EqualTo(WarningOptions.MediumPriority));
        }
    }
}
