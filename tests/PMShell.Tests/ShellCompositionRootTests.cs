using System;
using System.Collections.Generic;
using AccessControl;
using Foundation.Interfaces;
using NetworkUtils;
using NUnit.Framework;
using TELTANEX.VALRIBEX.Controls;
using TELTANEX.VALRIBEX.Controls.Interfaces;
using TELTANEX.VALRIBEX.Storage;
using TELTANEX.VALRIBEX.Storage.Interfaces;
using Venue;

namespace PMShell.Tests
{
    /// <summary>
    /// The composition root built as the bootstrapper builds it (all the shell's modules), without
    /// WPF: the services that the jobs without a screen use.
    /// </summary>
    [TestFixture]
    public class ShellCompositionRootTests
    {
        [TearDown]
        public void DestroyRoot()
        {
            PMCompositionRoot.DestroyInstance();
        }

        [Test]
        public void CompositionRoot_ResolvesTheRealServicesOfTheJobsWithoutScreens()
        {
            var root = PMCompositionRoot.Instance;
            Assert.That(root.Registered, Is.True);

            var expected = new Dictionary<Type, Type>
            {
                { typeof(ITimeZoneSettings), typeof(TimeZoneSettings) },
                { typeof(IFileVersionSettings), typeof(FileVersionSettings) },
                { typeof(IStateVariableItemService), typeof(StateVariableItemService) },
                { typeof(IFTPClientFactory), typeof(FTPClientFactory) },
                { typeof(IBSSEventLogDefReader), typeof(BSSEventLogDefReader) },
                { typeof(IValidModeEnforcer), typeof(ValidModeEnforcer) },
                { typeof(IRuleEngine), typeof(RuleEngine) },
                { typeof(IVenuePresetRecall), typeof(VenuePresetRecallManager) },
                { typeof(IGenericSpeakerManager), typeof(GenericSpeakerManager) },
                { typeof(IStateMachine), typeof(ModeManager.StateMachine) },
            };
            foreach (var pair in expected)
            {
                Assert.That(root.Resolve(pair.Key, false), Is.TypeOf(pair.Value), pair.Key.Name);
            }
            // The venue file writer and reader and the options pages share one set of settings.
            Assert.That(root.Resolve(typeof(ITimeZoneSettings), false), Is.SameAs(root.Resolve(typeof(ITimeZoneSettings), false)));
        }
    }
}
