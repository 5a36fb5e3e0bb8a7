using System.Linq;
using AccessControl;
using NUnit.Framework;
using PMAccessControl;

namespace PMShell.Tests
{
    [TestFixture]
    public class AccessControlTests
    {
        private static PMUserAccessPermissions DefaultsInDesignerTree()
        {
            var permissions = new PMUserAccessPermissions().SetDefaultPermissions();
            SelectPermissionsViewModel.UserAccessPermissions = permissions;
            SelectPermissionsViewModel.CreatePermissibleResource();
            return permissions;
        }

        private static SelectPermissionsViewModel Find(SelectPermissionsViewModel node, string name)
        {
            if (node.Name == name)
                return node;
            return node.Children.Select(c => Find(c, name)).FirstOrDefault(c => c != null);
        }

        [Test]
        public void DefaultPermissionsAllowEveryFunctionOfTheTreeUnderEachSpelling()
        {
            var permissions = new PMUserAccessPermissions().SetDefaultPermissions();

            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.New), Is.True);
            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.FileItemNew), Is.True);
            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.RMMenus), Is.True);
            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.ArrayLevelAndShading), Is.True);
            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.UpdateFirmware), Is.True);
        }

        [Test]
        public void FunctionsWithoutANodeInTheTreeAreDenied()
        {
            var permissions = new PMUserAccessPermissions().SetDefaultPermissions();

            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.SelectBandpassMultipleSolo), Is.False);
            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.ArrayVolume), Is.False);
        }

        [Test]
        public void UncheckingOneFunctionDeniesItAndItsOtherSpellingsButLeavesTheParentPartlyAllowed()
        {
            var permissions = DefaultsInDesignerTree();
            Find(permissions.Root, "New").IsChecked = false;

            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.New), Is.False);
            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.FileItemNew), Is.False);
            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.OpenFile), Is.True);
            Assert.That(Find(permissions.Root, "Application").IsChecked, Is.Null);
            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.Aplication), Is.True);
            Assert.That(SelectPermissionsViewModel.IsSelectPermissionsDirty, Is.True);
        }

        [Test]
        public void UncheckingAGroupDeniesAllItsFunctionsAndCheckingTheLastChildChecksTheGroupAgain()
        {
            var permissions = DefaultsInDesignerTree();
            var offline = Find(permissions.Root, "Offline Modes");
            offline.IsChecked = false;

            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.OfflineModes), Is.False);
            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.AddSpeakers), Is.False);
            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.AddAmplifier), Is.False);
            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.New), Is.True);

            foreach (var child in offline.Children)
                child.IsChecked = true;

            Assert.That(offline.IsChecked, Is.True);
            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.ModeItemOfflineDesign), Is.True);
        }

        [Test]
        public void UserTypesReadTheirLabelUnderEverySpelling()
        {
            Assert.That(new PMUser(PMUserType.FohEngineer, null).ToString(), Is.EqualTo("Front Of House Engineer"));
            Assert.That(PMUser.GetEnumerationDescription(PMUserType.Administrator), Is.EqualTo("Venue (System Engineer)"));
            Assert.That(default(PMUserType), Is.EqualTo(PMUserType.SystemEngineer));
        }

        [Test]
        public void APasswordMatchesOnlyItsOwnHash()
        {
            byte[] stored = MD5HashPassword.hashPassword("front-of-house");
            var password = new MD5HashPassword(stored);

            Assert.That(MD5HashPassword.AreEqual(MD5HashPassword.hashPassword("front-of-house"), stored, stored.Length), Is.True);
            Assert.That(MD5HashPassword.AreEqual(MD5HashPassword.hashPassword("Front-of-house"), stored, stored.Length), Is.False);
            Assert.That(password.CompareHash(new MD5HashPassword("front-of-house").PasswordHash), Is.True);
            Assert.That(password.CompareHash(null), Is.False);
        }

        [Test]
        public void ComparingMoreBytesThanEitherHashHoldsFails()
        {
            byte[] stored = MD5HashPassword.hashPassword("x");

            Assert.That(MD5HashPassword.AreEqual(stored, stored, stored.Length + 1), Is.False);
            Assert.That(MD5HashPassword.AreEqual(stored, null, 0), Is.False);
        }

        [Test]
        public void AClearedOrBlankPasswordCountsAsEmpty()
        {
            var password = new MD5HashPassword("secret");
            Assert.That(MD5HashPassword.IsEmpty(password.PasswordHash), Is.False);

            password.PasswordHash = MD5HashPassword.EmptyPassword;
            Assert.That(MD5HashPassword.IsEmpty(password.PasswordHash), Is.True);
            Assert.That(MD5HashPassword.IsEmpty(new MD5HashPassword(string.Empty).PasswordHash), Is.True);
            Assert.That(MD5HashPassword.IsEmpty(null), Is.True);
        }

        [Test]
        public void APanelTheUserMayModifyMayAlsoBeOpenedButNotTheOtherWayRound()
        {
            var panels = new SessionCustomPanel { StartupPanel = "7" };
            panels.SetCustomPanelModify("3", true);
            panels.SetCustomPanelAccess("5", true);

            Assert.That(panels.GetCustomPanelAccess("3"), Is.True);
            Assert.That(panels.GetCustomPanelModify("5"), Is.False);
            Assert.That(panels.GetCustomPanelAccess("7"), Is.False);
            Assert.That(panels.IsCustomPanelStartup("7"), Is.True);

            panels.SetCustomPanelModify("3", false);
            Assert.That(panels.GetCustomPanelAccess("3"), Is.False);
        }
    }
}
