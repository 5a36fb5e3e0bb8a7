/*
 * Exercises two access-control layers. The PM layer covers PMUserAccessPermissions trees edited
 * through SelectPermissionsViewModel, PMUser, and the venue-file XML of PMAccessControlManager;
 * the session layer covers AccessControlManager, Session, SessionUser and CheckPoint, plus
 * ValidModeEnforcer, which moves the state machine out of modes the logged-on user may not use.
 * Both managers are process-wide singletons and SelectPermissionsViewModel keeps its permissions
 * in static members, so tests reset that state through NewSession, DestroyInstance/CreateInstance
 * or DefaultsInDesignerTree before use. The XML tests write an entry, clear the manager and read
 * the entry back, or first alter its base64 payload and expect the read to be refused with no user
 * taken. Moq mocks supply the state machine, navigator, node tree, file-load notifier and
 * gatekeeper that the enforcer is built from.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Linq;
using AccessControl;
using Caliburn.Micro;
using Foundation;
using Foundation.Interfaces;
using Moq;
using NUnit.Framework;
using PMAccessControl;

namespace PMShell.Tests
{
    /// <summary>
    /// There is no SetUp or TearDown, so each test resets the shared singletons and statics it
    /// relies on.
    /// </summary>
    [TestFixture]
    public class AccessControlTests
    {
        /// <summary>
        /// Builds default permissions and assigns them to the static UserAccessPermissions before
        /// CreatePermissibleResource, so the tree is built over these permissions; callers then
        /// reach nodes through permissions.Root and expect checking or unchecking them to change
        /// IsPermissionAllowed.
        /// </summary>
        private static PMUserAccessPermissions DefaultsInDesignerTree()
        {
            var permissions = new PMUserAccessPermissions().SetDefaultPermissions();
            SelectPermissionsViewModel.UserAccessPermissions = permissions;
            SelectPermissionsViewModel.CreatePermissibleResource();
            return permissions;
        }

        /// <summary>
        /// Depth-first search by Name that returns the node itself on a match, otherwise the first
        /// non-null result from its children in order, or null if no node in the subtree has that
        /// name; the lazy Select stops at the first hit, so a child's whole subtree is searched
        /// before its next sibling.
        /// </summary>
        private static SelectPermissionsViewModel Find(SelectPermissionsViewModel node, string name)
        {
            if (node.Name == name)
                return node;
            return node.Children.Select(c => Find(c, name)).FirstOrDefault(c => c != null);
        }

        [Test]
        public void DefaultPermissionsAllowEveryFunctionOfTheTreeUnderEachSpelling()
        {
            // No tree is built here, yet every function sampled, including both New and
            // FileItemNew, is allowed straight after SetDefaultPermissions.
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
            // A function with no node in the tree is denied even under default permissions, so a
            // missing node means denied rather than allowed.
            var permissions = new PMUserAccessPermissions().SetDefaultPermissions();

            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.SelectBandpassMultipleSolo), Is.False);
            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.ArrayVolume), Is.False);
        }

        [Test]
        public void UncheckingOneFunctionDeniesItAndItsOtherSpellingsButLeavesTheParentPartlyAllowed()
        {
            var permissions = DefaultsInDesignerTree();
            // Unchecking the single leaf "New" is expected to deny both New and FileItemNew, which
            // shows the two follow the same node.
            Find(permissions.Root, "New").IsChecked = false;

            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.New), Is.False);
            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.FileItemNew), Is.False);
            // The sibling OpenFile stays allowed, and the parent "Application" goes to null, the
            // partly-checked state, which still counts as allowed for Aplication; the edit also
            // sets the static dirty flag.
            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.OpenFile), Is.True);
            Assert.That(Find(permissions.Root, "Application").IsChecked, Is.Null);
            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.Aplication), Is.True);
            Assert.That(SelectPermissionsViewModel.IsSelectPermissionsDirty, Is.True);
        }

        [Test]
        public void UncheckingAGroupDeniesAllItsFunctionsAndCheckingTheLastChildChecksTheGroupAgain()
        {
            // Unchecking the group cascades: the group's own function and two of its members are
            // denied, while New, in another group, stays allowed.
            var permissions = DefaultsInDesignerTree();
            var offline = Find(permissions.Root, "Offline Modes");
            offline.IsChecked = false;

            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.OfflineModes), Is.False);
            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.AddSpeakers), Is.False);
            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.AddAmplifier), Is.False);
            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.New), Is.True);

            // Re-checking every child one by one is expected to lift the group back to true, and
            // ModeItemOfflineDesign becomes allowed again.
            foreach (var child in offline.Children)
                child.IsChecked = true;

            Assert.That(offline.IsChecked, Is.True);
            Assert.That(permissions.IsPermissionAllowed(PMAccessFunctions.ModeItemOfflineDesign), Is.True);
        }

        [Test]
        public void UserTypesReadTheirLabelUnderEverySpelling()
        {
            // Labels come from the enum description: ToString of a PMUser and
            // GetEnumerationDescription both return it, Administrator reads as the venue system
            // engineer, and SystemEngineer is the zero value, so an unset PMUserType means that
            // user.
            Assert.That(new PMUser(PMUserType.FohEngineer, null).ToString(), Is.EqualTo("Front Of House Engineer"));
            Assert.That(PMUser.GetEnumerationDescription(PMUserType.Administrator), Is.EqualTo("Venue (System Engineer)"));
            Assert.That(default(PMUserType), Is.EqualTo(PMUserType.SystemEngineer));
        }

        [Test]
        public void APasswordMatchesOnlyItsOwnHash()
        {
            // hashPassword gives the same bytes for the same text and differs when only the case
            // of one letter changes; CompareHash checks a hash against the instance's stored one
            // and returns false for null rather than throwing.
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
            // The third argument of AreEqual is the count of bytes to compare; one more than the
            // arrays hold, or a null array even with a count of 0, yields false rather than an
            // exception.
            byte[] stored = MD5HashPassword.hashPassword("x");

            Assert.That(MD5HashPassword.AreEqual(stored, stored, stored.Length + 1), Is.False);
            Assert.That(MD5HashPassword.AreEqual(stored, null, 0), Is.False);
        }

        [Test]
        public void AClearedOrBlankPasswordCountsAsEmpty()
        {
            // A hash built from real text is not empty, while EmptyPassword, a hash built from
            // string.Empty and null all count as empty.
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
            // Modify implies access: modify on "3" also reports access, access alone on "5" gives
            // no modify, and the startup panel "7" is marked startup without gaining access.
            var panels = new SessionCustomPanel { StartupPanel = "7" };
            panels.SetCustomPanelModify("3", true);
            panels.SetCustomPanelAccess("5", true);

            Assert.That(panels.GetCustomPanelAccess("3"), Is.True);
            Assert.That(panels.GetCustomPanelModify("5"), Is.False);
            Assert.That(panels.GetCustomPanelAccess("7"), Is.False);
            Assert.That(panels.IsCustomPanelStartup("7"), Is.True);

            // Taking modify away from "3" also removes the access it implied, because access was
            // never granted on its own.
            panels.SetCustomPanelModify("3", false);
            Assert.That(panels.GetCustomPanelAccess("3"), Is.False);
        }

        /// <summary>
        /// Counts SessionChangedMessage publications once subscribed to the aggregator handed to
        /// AccessControlManager, so a test can see how many session changes a read raised.
        /// </summary>
        private class SessionChanges : IHandle<SessionChangedMessage>
        {
            public int Count;
            public void Handle(SessionChangedMessage message) { Count++; }
        }

        /// <summary>
        /// Builds the XML that AccessControlManager.FromXml reads: the user array serialized with
        /// BinaryFormatter and base64-encoded inside AccessControlData, with the version as an
        /// attribute of DataAccessControl.
        /// </summary>
        private static XmlTextReader DataAccessControl(string version, params AccessControlUserInfo[] users)
        {
            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, users);
            string xml = string.Format("<DataAccessControl Version=\"{0}\"><AccessControlData>{1}</AccessControlData></DataAccessControl>",
                version, Convert.ToBase64String(stream.ToArray()));
            var reader = new XmlTextReader(new StringReader(xml));
            // MoveToContent places the reader on the DataAccessControl element, so FromXml starts
            // at the root element and not before it.
            reader.MoveToContent();
            return reader;
        }

        /// <summary>
        /// Destroying first drops any session from earlier tests; the manager is then recreated
        /// with no event aggregator and a null second argument, and its fresh CurrentSession is
        /// returned.
        /// </summary>
        private static Session NewSession()
        {
            AccessControlManager.DestroyInstance();
            AccessControlManager.CreateInstance(null, null);
            return AccessControlManager.CurrentSession;
        }

        [Test]
        public void ANewSessionAllowsEverythingUntilTheAdminHasAPassword()
        {
            // The guest is denied FileSave, yet FileSave is still allowed, because access control
            // counts as disabled while the admin has no password.
            var session = NewSession();
            var guest = new SessionUser();
            guest.SetGuiFunction(GuiFunctionIndexes.FileSave, false);
            session.UserList.Add(guest);
            session.CurrentUser = guest;

            Assert.That(session.IsAccessControlEnabled, Is.False);
            Assert.That(CheckPoint.IsAllowedGuiFunction(GuiFunctionIndexes.FileSave), Is.True);

            // Setting the admin password switches control on, and from then the current user's own
            // GUI rights apply; with no current user even FileOpen is denied.
            session.AdminUser.UserPassword.SetPassword("venue");

            Assert.That(CheckPoint.IsAccessControlEnabled(), Is.True);
            Assert.That(session.IsAllowedGuiFunction(GuiFunctionIndexes.FileSave), Is.False);
            Assert.That(session.IsAllowedGuiFunction(GuiFunctionIndexes.FileOpen), Is.True);
            session.CurrentUser = null;
            Assert.That(session.IsAllowedGuiFunction(GuiFunctionIndexes.FileOpen), Is.False);
            // Logged on as admin, modifying panel "12" is allowed although nothing granted it;
            // RevertToDefault then switches control off again.
            session.CurrentUser = session.AdminUser;
            Assert.That(session.IsAllowedCustomPanelModify("12"), Is.True);

            AccessControlManager.Instance.RevertToDefault();
            Assert.That(CheckPoint.IsAccessControlEnabled(), Is.False);
        }

        [Test]
        public void TheUsersRoleOnANodeDecidesReadingWritingAndDeviceFunctions()
        {
            // The admin password is set so roles are enforced; the user holds Role2 on node 5,
            // RoleAdmin on node 6 and nothing on node 7.
            var session = NewSession();
            session.AdminUser.UserPassword.SetPassword("venue");
            var guest = new SessionUser("op", "op");
            guest.SetRoleIndex(5, RoleIndex.Role2);
            guest.SetRoleIndex(6, RoleIndex.RoleAdmin);
            session.UserList.Add(guest);
            session.CurrentUser = guest;
            var manager = AccessControlManager.Instance;

            // The byte argument is a role mask: Role1|Role2 on node 5 is readable because it
            // contains Role2, Role1 alone is not writable, and node 7 is unreadable even with
            // every bit set, since the user has no role there.
            Assert.That(session.IsReadable(5, (byte)(RoleIndex.Role1 | RoleIndex.Role2)), Is.True);
            Assert.That(session.IsWritable(5, (byte)RoleIndex.Role1), Is.False);
            Assert.That(session.IsReadable(7, 0xFF), Is.False);
            // Device functions follow the role as well: Role2 on node 5 is not enough for
            // EmplaceNodeAddresser, while RoleAdmin on node 6 is.
            Assert.That(manager.IsAllowedDeviceFunction(5, eNmPermissions.EmplaceNodeAddresser), Is.False);
            Assert.That(CheckPoint.IsAllowedDeviceFunction(6, eNmPermissions.EmplaceNodeAddresser), Is.True);

            // For a mocked node at address 5, UpdateOnlinePasswordFromOfflinePassword leaves the
            // user authenticated with Role2 on that node only; node 6 stays Invalid.
            var node = new Mock<INode>();
            node.SetupGet(n => n.Address).Returns(5);
            manager.UpdateOnlinePasswordFromOfflinePassword(node.Object);
            Assert.That(guest.GetAuthenticatedRoleIndex(5), Is.EqualTo(RoleIndex.Role2));
            Assert.That(guest.GetAuthenticatedRoleIndex(6), Is.EqualTo(RoleIndex.Invalid));
        }

        [Test]
        public void AVenueSessionIsReadWithItsUsersAndOnlyTheDefaultUserIsLoggedOn()
        {
            NewSession();
            var events = new EventAggregator();
            var changes = new SessionChanges();
            events.Subscribe(changes);
            // The manager is recreated with an aggregator carrying the counter, so the messages
            // raised by FromXml below can be counted.
            AccessControlManager.DestroyInstance();
            AccessControlManager.CreateInstance(events, null);
            var admin = new AccessControlUserInfo { userName = "Admin", passwordHash = MD5HashPassword.hashPassword("venue") };
            // The guest is the default user and carries just two GUI flags, the second false, plus
            // Role1 on node 3.
            var guest = new AccessControlUserInfo
            {
                userName = "foh", passwordHash = MD5HashPassword.hashPassword("foh"), IsDefaultUser = true,
                guiFunctions = new[] { true, false },
                deviceRoles = new[] { new RoleNodeInfo { node = 3, role = RoleIndex.Role1 } }
            };

            Assert.That(AccessControlManager.FromXml(DataAccessControl("1.0.0.1", admin, guest)), Is.True);

            var session = AccessControlManager.CurrentSession;
            Assert.That(session.UserList.Select(u => u.UserName), Is.EqualTo(new[] { "Admin", "foh" }));
            Assert.That(session.CurrentUser.UserName, Is.EqualTo("foh"));
            Assert.That(AccessControlManager.HasDefaultUser, Is.True);
            Assert.That(session.IsAllowedGuiFunction(GuiFunctionIndexes.SETUP_MODE), Is.False);
            Assert.That(session.CurrentUser.GetRoleIndex(3), Is.EqualTo(RoleIndex.Role1));
            Assert.That(changes.Count, Is.EqualTo(2));

            // The entry marked 0.9 is refused, and CurrentSession stays the very object read
            // before.
            Assert.That(AccessControlManager.FromXml(DataAccessControl("0.9", admin)), Is.False);
            Assert.That(AccessControlManager.CurrentSession, Is.SameAs(session));
        }

        [Test]
        public void AUserStoredWithMoreGuiFunctionsThanTheProgramKnowsIsStillRead()
        {
            NewSession();
            var admin = new AccessControlUserInfo { userName = "Admin", passwordHash = MD5HashPassword.hashPassword("venue") };
            // The flag array is one longer than GuiFunctionNames; the read must still succeed and
            // log the default user on.
            var foh = new AccessControlUserInfo
            {
                userName = "foh", passwordHash = MD5HashPassword.hashPassword("foh"), IsDefaultUser = true,
                guiFunctions = new bool[AccessControlInfo.GuiFunctionNames.Length + 1]
            };

            Assert.That(AccessControlManager.FromXml(DataAccessControl("1.0.0.1", admin, foh)), Is.True);
            Assert.That(AccessControlManager.CurrentSession.CurrentUser.UserName, Is.EqualTo("foh"));
        }

        [Test]
        public void TheFourUsersAndTheLoggedOnUserComeBackFromTheVenueFile()
        {
            // Round trip of the PM entry: write with a system engineer holding default permissions
            // and Guest1 logged on, clear with CreateNewSession, which turns control off, then
            // read back.
            PMAccessControlManager.DestroyInstance();
            PMAccessControlManager.CreateInstance();
            var manager = PMAccessControlManager.Instance;
            manager.SystemEngineer = new PMUser(PMUserType.SystemEngineer, MD5HashPassword.hashPassword("se"))
            {
                UserPermissions = new PMUserAccessPermissions().SetDefaultPermissions()
            };
            manager.Guest1 = new PMUser(PMUserType.Guest1, MD5HashPassword.hashPassword("g1"));
            manager.CurrentUser = manager.Guest1;

            var text = new StringWriter();
            var writer = new XmlTextWriter(text);
            PMAccessControlManager.ToXml(writer);
            writer.Flush();
            manager.CreateNewSession();
            Assert.That(manager.IsAccessControlEnabled, Is.False);

            Assert.That(PMAccessControlManager.FromXml(new XmlTextReader(new StringReader(text.ToString()))), Is.True);

            // After the read the test expects the enabled status, the system engineer's hash, a
            // null FoH engineer, Guest1 logged on, and the saved permissions.
            manager = PMAccessControlManager.Instance;
            Assert.That(manager.AccessControlStatus, Is.EqualTo("Access Control (Enabled)"));
            Assert.That(manager.SystemEngineer.Password, Is.EqualTo(MD5HashPassword.hashPassword("se")));
            Assert.That(manager.FoHEngineer, Is.Null);
            Assert.That(manager.CurrentUser.UserType, Is.EqualTo(PMUserType.Guest1));
            Assert.That(manager.SystemEngineer.UserPermissions.IsPermissionAllowed(PMAccessFunctions.SaveFile), Is.True);
        }

        /// <summary>
        /// Fresh manager with only a system engineer, created without permissions; returns the
        /// entry written for it.
        /// </summary>
        private static string EntryWrittenForASystemEngineer()
        {
            PMAccessControlManager.DestroyInstance();
            PMAccessControlManager.CreateInstance();
            PMAccessControlManager.Instance.SystemEngineer = new PMUser(PMUserType.SystemEngineer, MD5HashPassword.hashPassword("se"));
            return WrittenAccessControlEntry();
        }

        /// <summary>
        /// Writes the current manager's entry to a string, then calls CreateNewSession so a read
        /// that follows starts from a cleared manager rather than from the state that wrote it.
        /// </summary>
        private static string WrittenAccessControlEntry()
        {
            var text = new StringWriter();
            var writer = new XmlTextWriter(text);
            PMAccessControlManager.ToXml(writer);
            writer.Flush();
            PMAccessControlManager.Instance.CreateNewSession();
            return text.ToString();
        }

        [Test]
        public void WritingTheAccessControlEntryReportsSuccess()
        {
            // ToXml reports its outcome as a bool and returns true here for whatever manager state
            // is current.
            Assert.That(PMAccessControlManager.ToXml(new XmlTextWriter(new StringWriter())), Is.True);
        }

        [Test]
        public void PermissionsSetInTheDialogsTreeAreKeptInTheVenueFileAndGateThatUserAfterReading()
        {
            try
            {
                // The root makes the access control manager as the program's start does.
                Assert.That(PMCompositionRoot.Instance.Registered, Is.True);
                var manager = PMAccessControlManager.Instance;
                manager.SystemEngineer = new PMUser(PMUserType.SystemEngineer, MD5HashPassword.hashPassword("se"))
                {
                    UserPermissions = new PMUserAccessPermissions().SetDefaultPermissions()
                };
                manager.FoHEngineer = new PMUser(PMUserType.FohEngineer, MD5HashPassword.hashPassword("foh"))
                {
                    UserPermissions = new PMUserAccessPermissions().SetDefaultPermissions()
                };
                // The Permissions button hands over the user's permissions; the dialog's tree is filled from them.
                SelectPermissionsViewModel.UserAccessPermissions = manager.FoHEngineer.UserPermissions;
                // CreatePermissibleResource returns the top-level nodes; unchecking "Save File" in
                // the tree built over the FoH engineer's permissions changes those permissions,
                // which are then written and read back.
                Find(SelectPermissionsViewModel.CreatePermissibleResource()[0], "Save File").IsChecked = false;

                Assert.That(PMAccessControlManager.FromXml(new XmlTextReader(new StringReader(WrittenAccessControlEntry()))), Is.True);

                // After the read, the FoH engineer loses SaveFile but keeps OpenFile, while the
                // system engineer, whose tree was not touched, keeps SaveFile.
                manager.CurrentUser = manager.FoHEngineer;
                Assert.That(PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.SaveFile), Is.False);
                Assert.That(PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.OpenFile), Is.True);
                manager.CurrentUser = manager.SystemEngineer;
                Assert.That(PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.SaveFile), Is.True);
            }
            finally
            {
                PMCompositionRoot.DestroyInstance();
            }
        }

        [Test]
        public void AnAccessControlEntryChangedOutsideTheProgramIsRefusedAndNoUserIsTaken()
        {
            PMAccessControlManager.DestroyInstance();
            PMAccessControlManager.CreateInstance();
            var manager = PMAccessControlManager.Instance;
            byte[] password = MD5HashPassword.hashPassword("foh");
            manager.SystemEngineer = new PMUser(PMUserType.SystemEngineer, MD5HashPassword.hashPassword("se"));
            manager.FoHEngineer = new PMUser(PMUserType.FohEngineer, password);
            string entry = WrittenAccessControlEntry();
            string data = XElement.Parse(entry).Element("PMAccessControlData").Value;
            // The payload is decoded so that the FoH engineer's hash can be found by scanning for
            // its byte sequence and one bit of it flipped, which stands for a different stored
            // password.
            byte[] bytes = Convert.FromBase64String(data);
            // Another password for the FoH engineer.
            bytes[Enumerable.Range(0, bytes.Length).First(i => bytes.Skip(i).Take(password.Length).SequenceEqual(password))] ^= 1;

            // Both users were set before writing and cleared by CreateNewSession, so null after
            // the refused read shows that the read installed neither of them.
            Assert.That(PMAccessControlManager.FromXml(new XmlTextReader(new StringReader(entry.Replace(data, Convert.ToBase64String(bytes))))), Is.False);
            Assert.That(manager.SystemEngineer, Is.Null);
            Assert.That(manager.FoHEngineer, Is.Null);
        }

        [Test]
        public void AnAccessControlEntryWhoseHashDiffersInItsLastByteIsRefused()
        {
            string entry = EntryWrittenForASystemEngineer();
            string data = XElement.Parse(entry).Element("PMAccessControlData").Value;
            byte[] bytes = Convert.FromBase64String(data);
            // Flipping the lowest bit of the payload's last byte is enough for the read to be
            // refused.
            bytes[bytes.Length - 1] ^= 1;

            Assert.That(PMAccessControlManager.FromXml(new XmlTextReader(new StringReader(entry.Replace(data, Convert.ToBase64String(bytes))))), Is.False);
        }

        /// <summary>
        /// Serializable probe whose OnDeserialized callback counts each instance that
        /// deserialization builds, showing whether a read got as far as constructing objects.
        /// </summary>
        [Serializable]
        private class ReadBack
        {
            /// <summary>
            /// Static so it can be seen across instances; the test sets it to zero just before the
            /// read.
            /// </summary>
            public static int Count;

            [System.Runtime.Serialization.OnDeserialized]
            private void Deserialized(System.Runtime.Serialization.StreamingContext context) { Count++; }
        }

        [Test]
        public void AnAccessControlEntryWhoseDataWasReplacedIsRefusedBeforeAnyOfItsObjectsIsBuilt()
        {
            string entry = EntryWrittenForASystemEngineer();
            string data = XElement.Parse(entry).Element("PMAccessControlData").Value;
            byte[] written = Convert.FromBase64String(data);
            // Another list in place of the users, the written hash kept after it.
            var stream = new MemoryStream();
            // The substitute payload is a serialized list with one ReadBack, followed by the last
            // 20 bytes copied from the written payload, which the comment above calls the hash.
            new BinaryFormatter().Serialize(stream, new List<object> { new ReadBack() });
            stream.Write(written, written.Length - 20, 20);
            byte[] bytes = stream.ToArray();
            ReadBack.Count = 0;

            // The Len attribute is rewritten to the new byte count so only the content differs
            // from a written entry; refusal with Count still zero shows the read rejected the data
            // before deserializing any object.
            Assert.That(PMAccessControlManager.FromXml(new XmlTextReader(new StringReader(entry.Replace(data, Convert.ToBase64String(bytes))
                .Replace("Len=\"" + written.Length + "\"", "Len=\"" + bytes.Length + "\"")))), Is.False);
            Assert.That(ReadBack.Count, Is.Zero);
            Assert.That(PMAccessControlManager.Instance.SystemEngineer, Is.Null);
        }

        [Test]
        public void AGuiFunctionIsAllowedWithNoUserAndOtherwiseOnlyByTheUsersPermissions()
        {
            PMAccessControlManager.DestroyInstance();
            PMAccessControlManager.CreateInstance();
            var manager = PMAccessControlManager.Instance;
            // With no current user, every GUI function sampled is allowed.
            Assert.That(PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.SaveFile), Is.True);

            // A system engineer created with null permissions who is logged on is denied SaveFile.
            manager.SystemEngineer = new PMUser(PMUserType.SystemEngineer, null);
            manager.CurrentUser = manager.SystemEngineer;
            Assert.That(PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.SaveFile), Is.False);

            // Once given a tree with "Save File" unchecked, FileItemSave is denied while
            // FileItemODF stays allowed.
            manager.SystemEngineer.UserPermissions = DefaultsInDesignerTree();
            Find(manager.SystemEngineer.UserPermissions.Root, "Save File").IsChecked = false;
            Assert.That(PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.FileItemSave), Is.False);
            Assert.That(PMAccessControlHelper.IsGUIFunctionAllowed(PMAccessFunctions.FileItemODF), Is.True);

            // Clearing SystemEngineer leaves FoHEngineer null as well, since it was never set.
            manager.SystemEngineer = null;
            Assert.That(manager.FoHEngineer, Is.Null);
        }

        /// <summary>
        /// Modes that the mocked IsInMode counts as online, and the set the mocked navigator
        /// returns as ONLINE's children.
        /// </summary>
        private static readonly HashSet<Enum> OnlineModes = new HashSet<Enum> { MainWorkflow.ONLINE, Online.PLAY, Online.REHEARSAL };

        /// <summary>An enforcer over a state machine whose one active mode is mode[0].</summary>
        private static ValidModeEnforcer Enforcer(Enum[] mode, List<Enum> changes, List<IVenueDevice> devices, Mock<IGoOnlineGatekeeper> gatekeeper, bool fileLoading)
        {
            // mode is a one-element array so the mock callbacks share and change one active mode:
            // IsInMode is true for that mode itself, and for ONLINE or OFFLINE by membership in
            // OnlineModes. Example: with Online.PLAY active, IsInMode(MainWorkflow.ONLINE) is true
            // and IsInMode(MainWorkflow.OFFLINE) false.
            var stateMachine = new Mock<IStateMachine>();
            stateMachine.Setup(s => s.IsInMode(It.IsAny<Enum>())).Returns<Enum>(m =>
                m.Equals(mode[0]) || (m.Equals(MainWorkflow.ONLINE) && OnlineModes.Contains(mode[0])) || (m.Equals(MainWorkflow.OFFLINE) && !OnlineModes.Contains(mode[0])));
            stateMachine.SetupGet(s => s.ActiveModes).Returns(() => new ObservableCollection<Enum> { mode[0] });
            // Each ChangeMode call is recorded and becomes the active mode, so later IsInMode and
            // ActiveModes calls see it.
            stateMachine.Setup(s => s.ChangeMode(It.IsAny<Enum>())).Callback<Enum>(m => { changes.Add(m); mode[0] = m; });
            var navigator = new Mock<IStateMachineNavigator>();
            // Only GetChildrenSet(ONLINE, true) is set up; any other call gets Moq's default
            // result.
            navigator.Setup(n => n.GetChildrenSet(MainWorkflow.ONLINE, true)).Returns(OnlineModes);
            var root = new Mock<INodeCollection>();
            root.SetupGet(r => r.AllVenueDevices).Returns(devices);
            var nodes = new Mock<INodeAggregator>();
            nodes.SetupGet(n => n.Root).Returns(root.Object);
            var fileLoad = new Mock<IFileLoadNotifier>();
            // fileLoading is fixed per enforcer; the gatekeeper mock comes from the caller so it
            // can be set up and verified across several enforcers.
            fileLoad.SetupGet(f => f.IsFileLoading).Returns(fileLoading);
            return new ValidModeEnforcer(stateMachine.Object, new EventAggregator(), nodes.Object, gatekeeper.Object, navigator.Object, fileLoad.Object);
        }

        /// <summary>
        /// Fresh session with an admin password, so control is on, and a logged-on user denied the
        /// given GUI functions; AccessControlProvider.Manager is pointed at this manager.
        /// </summary>
        private static SessionUser LoggedOnOperator(params GuiFunctionIndexes[] denied)
        {
            var session = NewSession();
            AccessControlProvider.Manager = AccessControlManager.Instance;
            session.AdminUser.UserPassword.SetPassword("venue");
            var user = new SessionUser("op", "op");
            foreach (var function in denied)
                user.SetGuiFunction(function, false);
            session.UserList.Add(user);
            session.CurrentUser = user;
            return user;
        }

        [Test]
        public void AUserWhoMayNotBeOnlineIsTakenToTheFirstOfflineModeAllowedAndTheDevicesGoOffline()
        {
            // The user is denied ONLINE_VALIDATION and RUN_MODE while the machine is in
            // Online.PLAY.
            LoggedOnOperator(GuiFunctionIndexes.ONLINE_VALIDATION, GuiFunctionIndexes.RUN_MODE);
            var changes = new List<Enum>();
            var device = new Mock<IVenueDevice>();
            // As<INodeOperations> gives the device mock that interface with a tracked Online
            // property starting true, so a change made by the enforcer can be read back.
            device.As<INodeOperations>().SetupProperty(d => d.Online, true);
            var enforcer = Enforcer(new Enum[] { Online.PLAY }, changes, new List<IVenueDevice> { device.Object }, new Mock<IGoOnlineGatekeeper>(), false);

            // One session change moves the machine to Offline.SETUP and sets the device's Online
            // to false.
            enforcer.Handle(new SessionChangedMessage());

            Assert.That(changes, Is.EqualTo(new Enum[] { Offline.SETUP }));
            Assert.That(((INodeOperations)device.Object).Online, Is.False);

            // A second message records no further change, since Offline.SETUP is already allowed.
            enforcer.Handle(new SessionChangedMessage());
            Assert.That(changes.Count, Is.EqualTo(1));
        }

        [Test]
        public void GoingOnlineIsCheckedByTheGatekeeperExceptDuringAFileLoadWhenTheSessionDecides()
        {
            var user = LoggedOnOperator(GuiFunctionIndexes.RUN_MODE, GuiFunctionIndexes.SETUP_MODE, GuiFunctionIndexes.REHEARSAL_MODE,
                GuiFunctionIndexes.SERVICE_MODE, GuiFunctionIndexes.MAINTENANCE_MODE);
            var gatekeeper = new Mock<IGoOnlineGatekeeper>();
            // The gatekeeper refuses going online: outside a file load DoOnlineValidation returns
            // that refusal, and during a file load it returns true without asking the gatekeeper.
            gatekeeper.Setup(g => g.DoGoOnlineChecks(true, false)).Returns(false);
            var none = new List<IVenueDevice>();

            Assert.That(Enforcer(new Enum[] { Offline.PLAY }, new List<Enum>(), none, gatekeeper, false).DoOnlineValidation(user), Is.False);
            Assert.That(Enforcer(new Enum[] { Offline.PLAY }, new List<Enum>(), none, gatekeeper, true).DoOnlineValidation(user), Is.True);

            // Once ONLINE_VALIDATION is denied, the file-load path returns false; Verify confirms
            // the gatekeeper was called once, by the first enforcer only.
            user.SetGuiFunction(GuiFunctionIndexes.ONLINE_VALIDATION, false);
            Assert.That(Enforcer(new Enum[] { Offline.PLAY }, new List<Enum>(), none, gatekeeper, true).DoOnlineValidation(user), Is.False);
            gatekeeper.Verify(g => g.DoGoOnlineChecks(true, false), Times.Once());
        }
    }
}
