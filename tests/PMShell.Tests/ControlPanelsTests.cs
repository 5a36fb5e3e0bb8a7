/*
 * NUnit tests that drive the panel designer's parts through their public calls and check the
 * results: the toolbox with its selection and clipboard format, component naming, the master panel
 * manager and presenter, undo actions for panel selection, devices and channels, control grouping,
 * panel XML round trips, device presets, the custom panel model, and parameter clipboard
 * conversion. Several of these parts are process-wide singletons
 * (MasterControlPanelManager.Instance, CustomPanelModel.Instance, NodeCollectionManager,
 * ServiceLocator, Presets.DevicePreset). Tests that fill one empty or reset it in a finally block,
 * so later tests start clean whatever the run order. The master panel tests rely on the manager
 * built inside each test being the one that the undo, gallery and presenter code reach without
 * being handed it. Moq mocks supply the interfaces that the code under test only reads from.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using ControlPanels;
using Foundation;
using Foundation.Interfaces;
using Utilities;
using Moq;
using NUnit.Framework;
using TELTANEX.VALRIBEX.Components;
using TELTANEX.VALRIBEX.Components.Services;
using CustomControlPanel = TELTANEX.VALRIBEX.Controls.CustomControlPanel;

namespace PMShell.Tests
{
    [TestFixture]
    public class ControlPanelsTests
    {
        /// <summary>
        /// Builds a loose Moq mock that answers only OwningType, ToolBoxName and ToolBoxOrder; any
        /// other member it is asked for returns Moq's default value.
        /// </summary>
        private static IControlAttributeInfo Control<T>(string name, int order)
        {
            var info = new Mock<IControlAttributeInfo>();
            info.SetupGet(i => i.OwningType).Returns(typeof(T));
            info.SetupGet(i => i.ToolBoxName).Returns(name);
            info.SetupGet(i => i.ToolBoxOrder).Returns(order);
            return info.Object;
        }

        [Test]
        public void RegisteredControlsBecomeBasicToolboxItemsInToolboxOrder()
        {
            var toolbox = new ControlsToolbox();
            toolbox.AddControl(Control<Label>("Label", 2));
            toolbox.AddControl(Control<Button>("Button", 1));
            // The two AddControl calls above only queue their controls; nothing is listed until
            // ControlAddingComplete runs.
            Assert.That(toolbox.GetToolboxItems().Count, Is.EqualTo(0));

            toolbox.ControlAddingComplete();

            // Button has order 1 and Label order 2, so Button comes first even though it was added
            // second.
            var items = toolbox.GetToolboxItems("Basic").Cast<ToolboxItem>().ToList();
            Assert.That(items.Select(i => i.DisplayName), Is.EqualTo(new[] { "Button", "Label" }));
            Assert.That(items[0].TypeName, Is.EqualTo(typeof(Button).FullName));
            // Both controls land in the "Basic" category; a category that nothing was added to
            // gives an empty list, not null.
            Assert.That(toolbox.GetToolboxItems("Other").Count, Is.EqualTo(0));
        }

        /// <summary>
        /// Checks the selection rules: marking the selected item as used clears the selection, so
        /// one pick places one control, and removing the selected item also clears the selection.
        /// </summary>
        [Test]
        public void APickedItemIsPlacedOnceAndARemovedItemCannotBePlaced()
        {
            var toolbox = new ControlsToolbox();
            var button = new ToolboxItem(typeof(Button));
            var label = new ToolboxItem(typeof(Label));
            toolbox.AddToolboxItem(button);
            toolbox.AddToolboxItem(label);

            toolbox.SetSelectedToolboxItem(button);
            Assert.That(toolbox.GetSelectedToolboxItem(), Is.SameAs(button));
            toolbox.SelectedToolboxItemUsed();
            Assert.That(toolbox.GetSelectedToolboxItem(), Is.Null);

            toolbox.SetSelectedToolboxItem(label);
            // The label is still selected when it is removed; the selection must drop with it, so
            // a removed item can never be placed.
            toolbox.RemoveToolboxItem(label);
            Assert.That(toolbox.GetSelectedToolboxItem(), Is.Null);
            Assert.That(toolbox.GetToolboxItems().Cast<ToolboxItem>(), Is.EqualTo(new[] { button }));
        }

        /// <summary>
        /// Checks the clipboard form of a toolbox item.
        /// </summary>
        [Test]
        public void AToolboxItemSurvivesTheClipboardFormatButOtherDataIsNoToolboxItem()
        {
            var toolbox = new ControlsToolbox();
            var button = new ToolboxItem(typeof(Button));

            object serialized = toolbox.SerializeToolboxItem(button);

            Assert.That(toolbox.IsToolboxItem(serialized), Is.True);
            // SameAs shows that deserializing gives back the very item that was serialized, not a
            // rebuilt copy.
            Assert.That(toolbox.DeserializeToolboxItem(serialized), Is.SameAs(button));
            // A data object holding only text is not taken for a toolbox item, and input that is
            // not a data object at all deserializes to null instead of throwing.
            Assert.That(toolbox.IsToolboxItem(new DataObject(DataFormats.Text, "text")), Is.False);
            Assert.That(toolbox.DeserializeToolboxItem("not a data object"), Is.Null);
        }

        [Test]
        public void ANewControlIsNamedAfterItsTypeWithTheFirstFreeNumber()
        {
            // Loading a UserControl root gives the surface a designer host, which is needed before
            // CreateComponent can add the two buttons.
            using (var surface = new DesignSurface())
            {
                surface.BeginLoad(typeof(UserControl));
                var host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
                host.CreateComponent(typeof(Button), "Button1");
                host.CreateComponent(typeof(Button), "Button3");
                var names = new NameCreationService(surface);

                // With Button1 and Button3 taken, the first free number is 2. The container passed
                // is null, yet the name still skips the existing buttons, so the service reads the
                // names from the surface it was built with.
                Assert.That(names.CreateName(null, typeof(Button)), Is.EqualTo("Button2"));
                // No Label exists yet, so numbering for a new type starts at 1.
                Assert.That(names.CreateName(host.Container, typeof(Label)), Is.EqualTo("Label1"));
            }
        }

        /// <summary>
        /// Names follow identifier rules: a letter or underscore first, then letters, digits or
        /// underscores, with no spaces and at least one character.
        /// </summary>
        [Test]
        public void ControlNamesMustBeIdentifiers()
        {
            // No design surface is needed just to check names.
            var names = new NameCreationService(null);

            Assert.That(names.IsValidName("_gain2"), Is.True);
            Assert.That(names.IsValidName("2gain"), Is.False);
            Assert.That(names.IsValidName("gain level"), Is.False);
            Assert.That(names.IsValidName(""), Is.False);
            // ValidateName reports a bad name by throwing ArgumentException instead of returning
            // false.
            Assert.Throws<System.ArgumentException>(() => names.ValidateName("a-b"));
        }

        /// <summary>
        /// Static, so it keeps counting across every test in the run and no two keys made by Key
        /// share a name.
        /// </summary>
        private static int _keys;

        private static IVenueElementKey Key()
        {
            // The pre-increment makes the first key "device1", the next "device2", and so on.
            return new VenueElementKey("device" + ++_keys, VenueElementKeyType.DeviceKey);
        }

        /// <summary>
        /// Walks one manager through adding, device changes and a rename, and records every event
        /// the manager raises in order.
        /// </summary>
        [Test]
        public void MasterPanelsAreKeptByNameWithTheirOwnFormIdsAndDevices()
        {
            var manager = new MasterControlPanelManager();
            var changes = new List<string>();
            manager.PanelAdded += n => changes.Add("added " + n);
            manager.PanelChanged += n => changes.Add("changed " + n);
            manager.PanelRenamed += (o, n) => changes.Add("renamed " + o + " " + n);
            var amp = Key();
            var dsp = Key();

            // The class name cannot be loaded, so this panel gets no form proxy (see the assert on
            // GetFormProxy below); the manager still keeps it by name.
            manager.AddMasterPanel(new MasterControlPanelType { Name = "Amps", AssemblyClassName = "NoSuchPanel" });
            // A FormId passed in is kept as given, and the IsAutoGenerated flag is carried to the
            // panel's adapter.
            FormId kept = manager.AddPanel(new MasterControlPanelItem("C", "D", "[Auto]Lobby", null, PanelGenus.MONITOR) { IsAutoGenerated = true }, new FormId(0, 1, 9));
            // Without a FormId the manager picks one past the highest id in use: 9 is taken, so
            // Stage gets 10, and the gap at 2 to 8 is not filled.
            FormId next = manager.AddPanel(new MasterControlPanelItem("C", "D", "Stage", null, PanelGenus.CONTROL));

            Assert.That(manager.GetFormId("Amps"), Is.EqualTo(new FormId(0, 1, 1)));
            Assert.That(kept, Is.EqualTo(new FormId(0, 1, 9)));
            Assert.That(next, Is.EqualTo(new FormId(0, 1, 10)));
            Assert.That(manager.GetPanelAdapter(kept).IsAutoGenerated, Is.True);

            manager.AddDevices("Amps", new List<IVenueElementKey> { amp, dsp });
            // Adding amp a second time leaves the list unchanged, so devices are not duplicated
            // and keep the order they were first added in.
            manager.AddDevices("Amps", new List<IVenueElementKey> { amp });
            Assert.That(manager.GetPanel("Amps").Nodes.Select(n => n.Key), Is.EqualTo(new[] { amp, dsp }));
            // CanRemoveDevices is true only while every named device is on the panel; once dsp is
            // removed it turns false.
            Assert.That(manager.CanRemoveDevices("Amps", new List<IVenueElementKey> { dsp }), Is.True);
            manager.RemoveDevices("Amps", new List<IVenueElementKey> { dsp });
            Assert.That(manager.CanRemoveDevices("Amps", new List<IVenueElementKey> { dsp }), Is.False);
            Assert.That(manager.GetFormProxy("Amps"), Is.Null);

            // The rename keeps the panel's FormId, so the id still finds it under its new name,
            // while the old name is no longer known.
            manager.RenamePanel("Amps", "Amplifiers");
            Assert.That(manager.GetPanelName(new FormId(0, 1, 1)), Is.EqualTo("Amplifiers"));
            Assert.That(manager.Contains("Amps"), Is.False);
            // Each of the three device calls raises PanelChanged, even the second AddDevices,
            // which changed nothing; the rename raises only PanelRenamed, carrying the old and new
            // names.
            Assert.That(changes, Is.EqualTo(new[] { "added Amps", "added [Auto]Lobby", "added Stage", "changed Amps", "changed Amps", "changed Amps", "renamed Amps Amplifiers" }));
        }

        /// <summary>
        /// Checks the two remove events and that RevertToDefault clears the manager without
        /// replacing it.
        /// </summary>
        [Test]
        public void RemovingAMasterPanelWarnsBeforeAndAfterAndRevertingEmptiesTheVenue()
        {
            var manager = new MasterControlPanelManager();
            var changes = new List<string>();
            // Each handler records whether the panel is still held when the event fires.
            manager.PanelRemoving += n => changes.Add("removing " + n + " " + manager.Contains(n));
            manager.PanelRemoved += n => changes.Add("removed " + n + " " + manager.Contains(n));
            manager.AddPanel(new MasterControlPanelItem("C", "D", "A", null, PanelGenus.CONTROL));
            manager.AddPanel(new MasterControlPanelItem("C", "D", "B", null, PanelGenus.CONTROL));

            manager.RemovePanel("A");
            // The second removal finds no panel A and raises no event, which is why only one pair
            // is recorded.
            manager.RemovePanel("A");
            // PanelRemoving fires while A is still held and PanelRemoved after it has gone.
            Assert.That(changes, Is.EqualTo(new[] { "removing A True", "removed A False" }));

            manager.RemoveReferences(this);
            manager.RevertToDefault();
            Assert.That(manager.MasterPanelIds, Is.Empty);
            Assert.That(manager.FormIds, Is.Empty);
            // Earlier tests built other managers, yet Instance is the one built here, and it is
            // still the same object after RevertToDefault.
            Assert.That(MasterControlPanelManager.Instance, Is.SameAs(manager));
        }

        /// <summary>
        /// SetupProperty makes Name and IsSelected keep whatever is assigned to them, so the undo's
        /// changes can be read back afterwards.
        /// </summary>
        private static IPanelAssignmentModel Panel(string name, bool selected)
        {
            var panel = new Mock<IPanelAssignmentModel>();
            panel.SetupProperty(p => p.Name, name);
            panel.SetupProperty(p => p.IsSelected, selected);
            return panel.Object;
        }

        /// <summary>
        /// Lobby and Stage are custom panels and Amps an auto panel, and Lobby and Amps start
        /// unselected.
        /// </summary>
        [Test]
        public void UndoingAPanelSelectionRestoresOnlyTheNamedPanelsAndRefreshesTheContainer()
        {
            var lobby = Panel("Lobby", false);
            var stage = Panel("Stage", true);
            var amps = Panel("Amps", false);
            var associate = new Mock<IAssociatePanels>();
            associate.SetupGet(a => a.AutoPanels).Returns(new BindableCollection<IPanelAssignmentModel> { amps });
            associate.SetupGet(a => a.CustomPanels).Returns(new BindableCollection<IPanelAssignmentModel> { lobby, stage });
            associate.SetupGet(a => a.MasterPanels).Returns(new BindableCollection<IPanelAssignmentModel>());
            var container = new Mock<IUpdatePanel>();
            var none = new Dictionary<string, bool>();
            // The first three dictionaries hold the state Unexecute restores and the last three
            // the state Execute applies, each trio in the order auto, custom, master. A name with
            // no matching panel, such as "Gone", is skipped without error.
            var undo = new UndoPanelSelection(associate.Object, container.Object,
                none, new Dictionary<string, bool> { { "Lobby", false } }, none,
                new Dictionary<string, bool> { { "Amps", true } }, new Dictionary<string, bool> { { "Lobby", true }, { "Gone", true } }, none);

            undo.Execute();
            // Execute selects Lobby and Amps. Stage is named in no dictionary and keeps its own
            // selection.
            Assert.That(new[] { lobby.IsSelected, stage.IsSelected, amps.IsSelected }, Is.EqualTo(new[] { true, true, true }));

            undo.Unexecute();
            // Only Lobby appears in the "before" dictionaries, so only Lobby goes back to
            // unselected; Amps stays selected after the undo.
            Assert.That(new[] { lobby.IsSelected, stage.IsSelected, amps.IsSelected }, Is.EqualTo(new[] { false, true, true }));
            // UpdatePanels runs once for Execute and once for Unexecute.
            container.Verify(c => c.UpdatePanels(), Times.Exactly(2));
        }

        /// <summary>
        /// Neither undo is handed the manager: they act on the one built on the next line, as the
        /// asserts on its panel show.
        /// </summary>
        [Test]
        public void UndoingADeviceChangeOnAMasterPanelTakesTheDevicesOffAgain()
        {
            var manager = new MasterControlPanelManager();
            manager.AddPanel(new MasterControlPanelItem("C", "D", "Amps", null, PanelGenus.CONTROL));
            var amp = Key();
            var add = new UndoMasterPanelDevice("Amps", new List<IVenueElementKey> { amp });
            var remove = new UndoMasterPanelRemove(new Dictionary<string, List<IVenueElementKey>> { { "Amps", new List<IVenueElementKey> { amp } } });

            add.Execute();
            Assert.That(manager.GetPanel("Amps").Nodes.Select(n => n.Key), Is.EqualTo(new[] { amp }));
            // The remove undo maps each panel name to the devices it takes off that panel.
            remove.Execute();
            Assert.That(manager.GetPanel("Amps").Nodes, Is.Empty);
            remove.Unexecute();
            // Undone in reverse order: undoing the removal puts amp back, then undoing the
            // addition takes it off, leaving the panel empty.
            add.Unexecute();
            Assert.That(manager.GetPanel("Amps").Nodes, Is.Empty);
            // A null device list is rejected when the undo is built, not when it runs.
            Assert.Throws<System.ArgumentNullException>(() => new UndoMasterPanelDevice("Amps", null));
        }

        /// <summary>
        /// The presenter reaches the panels added to the manager built here.
        /// </summary>
        [Test]
        public void APanelWithoutAWindowIsNotActivatedAndRenamingByFormIdRenamesTheModel()
        {
            var manager = new MasterControlPanelManager();
            FormId formId = manager.AddPanel(new MasterControlPanelItem("NoSuchPanel", "D", "[Auto]Lobby - Amp", null, PanelGenus.CONTROL));
            var presenter = MasterPanelPresenter.Instance;

            // "NoSuchPanel" names no loadable class, so no window can be made; ActivatePanel
            // returns false and the panel does not count as activated.
            Assert.That(presenter.ActivatePanel("[Auto]Lobby - Amp"), Is.False);
            Assert.That(presenter.IsPanelActivated("[Auto]Lobby - Amp"), Is.False);
            // Renaming through the presenter by FormId renames the panel in the manager, so the
            // new name is what the id then gives back.
            presenter.RenamePanel(formId, "[Auto]Lobby - Amp", "[Auto]Hall - Amp");
            Assert.That(presenter.GetPanelName(formId), Is.EqualTo("[Auto]Hall - Amp"));
            presenter.RemovePanel("[Auto]Hall - Amp");
            Assert.That(presenter.Contains("[Auto]Hall - Amp"), Is.False);

            // The panel class text is split at the dot: "CrownVRack.VRProductForm" gives DllName
            // "CrownVRack", Name "VRProductForm", and keeps the full text as AssemblyClassName.
            var type = presenter.GetTypeFromPanelClass("CrownVRack.VRProductForm");
            Assert.That(new[] { type.DllName, type.Name, type.AssemblyClassName }, Is.EqualTo(new[] { "CrownVRack", "VRProductForm", "CrownVRack.VRProductForm" }));
        }

        /// <summary>
        /// A leaf control with a fixed 10 by 5 size and a settable location. It is its own only
        /// discrete item and has nothing to ungroup. Compare returns 0, so any ordering treats all
        /// of these controls as equal. GroupOwner writes ParentGuid to link the control into a
        /// group.
        /// </summary>
        private class GroupableControl : IDiscreetGroupable, TELTANEX.VALRIBEX.Controls.IAlignable<System.Drawing.Point>
        {
            public GroupableControl(int x, int y) { Location = new System.Drawing.Point(x, y); }
            public System.Guid ParentGuid { get; set; }
            public IEnumerable<IGroupable> GetDiscreteItems() { return new[] { this }; }
            public List<IGroupable> Ungroup() { return new List<IGroupable>(); }
            public System.Drawing.Point Location { get; set; }
            public int Width { get { return 10; } }
            public int Height { get { return 5; } }
            public int Compare(TELTANEX.VALRIBEX.Controls.IAlignable<System.Drawing.Point> other, TELTANEX.VALRIBEX.Controls.LayoutAxis axis, TELTANEX.VALRIBEX.Controls.LayoutOrder order, bool useAnchorPoints) { return 0; }
        }

        /// <summary>
        /// Builds a group inside a group, then takes the tree apart one level at a time.
        /// </summary>
        [Test]
        public void GroupsNestAndUngroupingHandsTheMembersToTheEnclosingGroup()
        {
            var a = new GroupableControl(0, 0);
            var b = new GroupableControl(20, 0);
            var c = new GroupableControl(40, 0);
            var inner = GroupOwner.MakeNewGroup(new List<IGroupable> { a, b });
            // GetGroupOwnersForSet maps each item to its topmost group and lists each group once,
            // so a and b both give inner, while c, in no group, stands for itself.
            Assert.That(GroupOwner.GetGroupOwnersForSet(new IGroupable[] { a, b, c }), Is.EqualTo(new IGroupable[] { inner, c }));

            // The owners of a and c are inner and c, so outer is built around the whole inner
            // group, not around a alone.
            var outer = GroupOwner.MakeNewGroup(GroupOwner.GetGroupOwnersForSet(new IGroupable[] { a, c }));
            // b's topmost owner is now outer, even though b sits one level down, inside inner.
            Assert.That(GroupOwner.GetGroupOwnersForSet(new IGroupable[] { b }), Is.EqualTo(new IGroupable[] { outer }));
            Assert.That(outer.GetDiscreteItems(), Is.EquivalentTo(new IGroupable[] { a, b, c }));

            // Ungrouping inner returns its members and moves them up to outer, so a's ParentGuid
            // becomes outer's Guid.
            Assert.That(inner.Ungroup(), Is.EqualTo(new IGroupable[] { a, b }));
            Assert.That(a.ParentGuid, Is.EqualTo(outer.Guid));
            // After that, outer holds a, b and c directly.
            Assert.That(outer.Children, Is.EquivalentTo(new IGroupable[] { a, b, c }));

            // Ungrouping the top group frees its members altogether: their ParentGuid becomes
            // Guid.Empty and each is its own owner again.
            Assert.That(outer.Ungroup(), Is.EquivalentTo(new IGroupable[] { a, b, c }));
            Assert.That(GroupOwner.GetGroupOwnersForSet(new IGroupable[] { a, b }), Is.EqualTo(new IGroupable[] { a, b }));
            Assert.That(c.ParentGuid, Is.EqualTo(System.Guid.Empty));
        }

        /// <summary>
        /// The copies start with the originals' ParentGuid values, as freshly pasted controls
        /// would.
        /// </summary>
        [Test]
        public void CopiedControlsFormACopiedGroupOfTheirOwnAndTheOriginalKeepsItsControls()
        {
            var a = new GroupableControl(0, 0);
            var b = new GroupableControl(20, 0);
            var group = GroupOwner.MakeNewGroup(new List<IGroupable> { a, b });
            var aCopy = new GroupableControl(0, 30) { ParentGuid = a.ParentGuid };
            var bCopy = new GroupableControl(20, 30) { ParentGuid = b.ParentGuid };

            // a and b share one topmost group, so duplicating the structure yields one copied
            // group with no members yet.
            var copies = GroupOwner.DuplicateGroupStructure(GroupOwner.GetGroupOwnersForSet(new IGroupable[] { a, b })).ToList();
            Assert.That(copies.Count, Is.EqualTo(1));
            // Each copy is slotted into the copied tree; afterwards the copied group lists the
            // copies in the order they were inserted.
            GroupOwner.InsertDiscreetItemsIntoGroupStructure(copies[0], aCopy);
            GroupOwner.InsertDiscreetItemsIntoGroupStructure(copies[0], bCopy);
            // New guids are given to the copied tree and passed on to the copies' ParentGuid.
            // After this the copies point at the copied group and no longer at the original, which
            // keeps a and b.
            GroupOwner.GenerateNewGuidsForGroupingTree(copies[0]);

            Assert.That(aCopy.ParentGuid, Is.Not.EqualTo(a.ParentGuid));
            Assert.That(GroupOwner.GetGroupOwnersForSet(new IGroupable[] { aCopy }), Is.EqualTo(new[] { copies[0] }));
            Assert.That(copies[0].GetDiscreteItems(), Is.EqualTo(new IGroupable[] { aCopy, bCopy }));
            Assert.That(group.GetDiscreteItems(), Is.EqualTo(new IGroupable[] { a, b }));
        }

        /// <summary>
        /// The group's Location is the top-left of its members' bounds and its size spans their
        /// extents; moving it shifts every member by the same offset.
        /// </summary>
        [Test]
        public void MovingAGroupMovesEachOfItsControlsByTheSameAmount()
        {
            var a = new GroupableControl(10, 40);
            var b = new GroupableControl(30, 20);
            var group = GroupOwner.MakeNewGroup(new List<IGroupable> { a, b });
            // a is at (10, 40) and b at (30, 20), so the smallest x is 10 and the smallest y is
            // 20.
            Assert.That(group.Location, Is.EqualTo(new System.Drawing.Point(10, 20)));
            // Each member is 10 by 5. Right edge max(10 + 10, 30 + 10) = 40, minus 10 gives width
            // 30; bottom edge max(40 + 5, 20 + 5) = 45, minus 20 gives height 25.
            Assert.That(new[] { group.Width, group.Height }, Is.EqualTo(new[] { 30, 25 }));

            // Moving from (10, 20) to (0, 0) is an offset of (-10, -20): a goes to (0, 20) and b
            // to (20, 0).
            group.Location = new System.Drawing.Point(0, 0);
            Assert.That(a.Location, Is.EqualTo(new System.Drawing.Point(0, 20)));
            Assert.That(b.Location, Is.EqualTo(new System.Drawing.Point(20, 0)));
        }

        /// <summary>
        /// Validate is given the panel's current name and then the proposed one, and checks the
        /// proposal against the panels of the manager built here.
        /// </summary>
        [Test]
        public void AMasterPanelCannotBeRenamedToAnotherPanelsNameOrToNothing()
        {
            var manager = new MasterControlPanelManager();
            manager.AddPanel(new MasterControlPanelItem("C", "D", "Stage", null, PanelGenus.CONTROL));
            // Only the event aggregator is supplied; Validate runs with the other dependencies
            // null.
            var gallery = new MasterPanelGalleryViewModel(new Mock<IEventAggregator>().Object, null, null, null);

            // Stage already exists, so renaming Lobby to it is a duplicate. Lobby need not exist
            // for the check to run.
            Assert.That(gallery.Validate("Lobby", "Stage"), Is.EqualTo(StringValidationStatus.DuplicateName));
            // Keeping a panel's own name is valid.
            Assert.That(gallery.Validate("Stage", "Stage"), Is.EqualTo(StringValidationStatus.Valid));
            Assert.That(gallery.Validate("Stage", "Foyer"), Is.EqualTo(StringValidationStatus.Valid));
            // A name that is only whitespace gets NoValidationAvailable, not DuplicateName or
            // Valid.
            Assert.That(gallery.Validate("Stage", " "), Is.EqualTo(StringValidationStatus.NoValidationAvailable));
        }

        /// <summary>
        /// Sets up a node collection with one device, registers it as the INodeAggregator service,
        /// and undoes and redoes a change to the channels that a master channel panel shows.
        /// </summary>
        [Test]
        public void UndoingAChannelPanelChangeBringsBackTheChannelsItShowed()
        {
            TELTANEX.VALRIBEX.Storage.NodeCollectionManager.CreateInstance(new TELTANEX.VALRIBEX.Storage.NodeAggregatorArgs
            {
                products = new ProductInfoCollection(),
                networkPrefs = new Mock<INetworkPreferences>().Object,
                FirmwareBundleHelper = new Mock<IFirmwareUpdateBundle>().Object,
                synchronizeInvoke = new Mock<System.ComponentModel.ISynchronizeInvoke>().Object,
                syncPrefs = new SyncPreferences(),
            });
            // Reset after the node collection is created, so that only the aggregator added below
            // is registered.
            ServiceLocator.UnitTesting_ResetServiceLocator();
            try
            {
                var ncm = TELTANEX.VALRIBEX.Storage.NodeCollectionManager.Instance;
                var node = new TELTANEX.VALRIBEX.Storage.Node(12, false, null, VenueElementKeyFactory.Instance.MakeNewKey(VenueElementKeyType.DeviceKey));
                // The device needs a virtual device before it is added to the collection.
                node.VirtualDevices.Add(node.VirtualDeviceFactory(0));
                ncm.AddNode(node, "\\", false, SyncReasonType.None, FileLoadReasonSubtype.None);
                // Registered so the undo can find the node through the service locator when it
                // rebuilds the panel's nodes.
                ServiceLocator.Instance.AddService<INodeAggregator>(ncm);
                var output1 = new TELTANEX.VALRIBEX.Storage.Channel(1, TELTANEX.VALRIBEX.Storage.eChannelType.Output);
                var panel = new MasterChannelPanelItem("C", "D", "Outputs", new List<PanelNode> { new PanelNodeChannel(node.Key, new List<TELTANEX.VALRIBEX.Storage.Channel> { output1 }) }, PanelGenus.CONTROL);
                new MasterControlPanelManager().AddPanel(panel);

                var undo = new UndoMasterPanelChannels("Outputs");
                // The change must sit between the two snapshots: the first is what Unexecute
                // restores and the second what Execute applies.
                undo.SnapshotBefore();
                ((PanelNodeChannel)panel.Nodes[0]).Channels.Add(new TELTANEX.VALRIBEX.Storage.Channel(2, TELTANEX.VALRIBEX.Storage.eChannelType.Output));
                undo.SnapshotAfter();
                Assert.That(undo.HasChanged, Is.True);

                undo.Unexecute();
                // Single also checks that restoring the snapshot left exactly one node and did not
                // add a second one for the same device.
                Assert.That(((PanelNodeChannel)panel.Nodes.Single()).Channels.Select(c => c.Number), Is.EqualTo(new[] { 1 }));
                undo.Execute();
                Assert.That(((PanelNodeChannel)panel.Nodes.Single()).Channels.Select(c => c.Number), Is.EqualTo(new[] { 1, 2 }));
                // The restored node keeps the device's key.
                Assert.That(((PanelNodeChannel)panel.Nodes.Single()).Key, Is.EqualTo(node.Key));
            }
            finally
            {
                // Both singletons are torn down even when an assert fails, so later tests do not
                // see this node or the registered aggregator.
                TELTANEX.VALRIBEX.Storage.NodeCollectionManager.DestroyInstance();
                ServiceLocator.UnitTesting_ResetServiceLocator();
            }
        }
            /// <summary>
            /// Loads a panel from XML text. With WhitespaceHandling.None the reader gives FromXml
            /// no whitespace nodes between elements.
            /// </summary>
            private static CustomControlPanel ReadPanel(string xml)
        {
            var loaded = new CustomControlPanel();
            using (var r = new System.Xml.XmlTextReader(new System.IO.StringReader(xml)))
            {
                r.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
                loaded.FromXml(r);
            }
            return loaded;
        }

        /// <summary>
        /// Writes a panel with one widget and one preset to XML and reads it back.
        /// </summary>
        [Test]
        public void APanelFileKeepsThePanelItsWidgetsAndItsPresets()
        {
            var panel = new CustomControlPanel { Name = "Lobby", PanelName = "Lobby", FormId = new FormId(0, 0, 3), PanelType = CustomPanelTypes.Windows, IsSoundwebPanel = true, HideCursor = true };
            var widget = new TELTANEX.VALRIBEX.Controls.TeltaNexControl { Name = "knob1", Location = new System.Drawing.Point(40, 50), BackColor = System.Drawing.Color.Red };
            panel.Controls.Add(widget);
            // One preset item pairs a parameter address with the value "-6".
            var item = new TELTANEX.VALRIBEX.Storage.PanelPreset.PresetItem(new IQNetAddress(12, 0, 7), "-6");
            panel.PanelPresets.Add(new TELTANEX.VALRIBEX.Storage.PanelPreset(panel.FormId, 2, "Evening", "Lobby", new[] { item }));

            var text = new System.IO.StringWriter();
            using (var w = new System.Xml.XmlTextWriter(text))
            {
                panel.ToXml(w);
            }
            var loaded = ReadPanel(text.ToString());

            Assert.That(loaded.PanelName, Is.EqualTo("Lobby"));
            Assert.That(loaded.FormId, Is.EqualTo(new FormId(0, 0, 3)));
            Assert.That(loaded.PanelType, Is.EqualTo(CustomPanelTypes.Windows));
            Assert.That(loaded.IsSoundwebPanel && loaded.HideCursor && !loaded.IsUneditablePanel, Is.True);
            var loadedWidget = loaded.Controls.Cast<Control>().Single();
            Assert.That(loadedWidget.GetType(), Is.EqualTo(typeof(TELTANEX.VALRIBEX.Controls.TeltaNexControl)));
            Assert.That(loadedWidget.Location, Is.EqualTo(new System.Drawing.Point(40, 50)));
            // Colours are compared by ARGB, because System.Drawing's Color equality also compares
            // names, so a named Red and the same colour read back as ARGB would not be equal.
            Assert.That(loadedWidget.BackColor.ToArgb(), Is.EqualTo(System.Drawing.Color.Red.ToArgb()));
            // The preset is looked up by the panel's FormId together with its number, 2.
            var preset = loaded.PanelPresets.GetPreset(new FormId(0, 0, 3), 2);
            Assert.That(preset.Name, Is.EqualTo("Evening"));
            Assert.That(preset.Single().Address.ToString(), Is.EqualTo(item.Address.ToString()));
            Assert.That(preset.Single().Value, Is.EqualTo("-6"));
        }

        /// <summary>
        /// The first widget names a type and assembly that cannot be found; the second is a known
        /// widget.
        /// </summary>
        [Test]
        public void AWidgetOfAnUnknownClassIsLeftOutAndTheRestOfThePanelStillLoads()
        {
            var loaded = ReadPanel(
                "<Panel Name=\"P\" PanelType=\"NoSuchKind\"><Controls>" +
                "<Control InContainer=\"Form\" Name=\"x\" Type=\"No.Such.Widget\" Assembly=\"Nowhere\"><ControlProperties /></Control>" +
                "<Control InContainer=\"Form\" Name=\"b\" Type=\"TELTANEX.VALRIBEX.Controls.TeltaNexControl\" Location=\"5, 6\" />" +
                "</Controls><PanelPresets><Preset Number=\"1\" Name=\"Empty\" /></PanelPresets></Panel>");

            // The unknown widget is left out without stopping the load; the known one keeps the
            // location parsed from "5, 6".
            Assert.That(loaded.Controls.Cast<Control>().Single().Location, Is.EqualTo(new System.Drawing.Point(5, 6)));
            // A PanelType value that is not recognised falls back to Standard.
            Assert.That(loaded.PanelType, Is.EqualTo(CustomPanelTypes.Standard));
            // A preset with no items is still loaded and counted.
            Assert.That(loaded.PanelPresets.Count, Is.EqualTo(1));
        }

        [Test]
        public void RenamingWithUpdateNamesThePanelAndItsWindowAndMarksItChanged()
        {
            var panel = new CustomControlPanel { Name = "A", PanelName = "A" };
            // Setting the name the panel already has does not mark it as changed.
            panel.PanelNameWithUpdate = "A";
            Assert.That(panel.PanelChanged, Is.False);

            panel.PanelNameWithUpdate = "Stage";

            // A new name goes to PanelName, to the control's Name and to the window's Text.
            Assert.That(new[] { panel.PanelName, panel.Name, panel.Text }, Is.EqualTo(new[] { "Stage", "Stage", "Stage" }));
            Assert.That(panel.PanelChanged, Is.True);
        }

        /// <summary>
        /// FindPastyProperties lists appearance properties such as BackColor and ForeColor but not
        /// Location, and PasteProperties copies only the entries still selected.
        /// </summary>
        [Test]
        public void AVisualPasteTakesOnlyTheSelectedAppearanceOfTheSource()
        {
            var source = new TELTANEX.VALRIBEX.Controls.TeltaNexControl { BackColor = System.Drawing.Color.Red, ForeColor = System.Drawing.Color.Blue, Location = new System.Drawing.Point(9, 9) };
            var target = new TELTANEX.VALRIBEX.Controls.TeltaNexControl { BackColor = System.Drawing.Color.White, ForeColor = System.Drawing.Color.Black };

            var props = source.FindPastyProperties();
            Assert.That(props.Select(p => p.Name), Does.Contain("BackColor").And.Contain("ForeColor").And.Not.Contain("Location"));
            // Clearing this selection leaves the target's ForeColor black after the paste.
            props.Single(p => p.Name == "ForeColor").IsSelected = false;
            target.PasteProperties(props, source);

            Assert.That(target.BackColor.ToArgb(), Is.EqualTo(System.Drawing.Color.Red.ToArgb()));
            Assert.That(target.ForeColor.ToArgb(), Is.EqualTo(System.Drawing.Color.Black.ToArgb()));
            // Location is not on the list, so the target keeps its default Location.
            Assert.That(target.Location, Is.EqualTo(System.Drawing.Point.Empty));
        }
            /// <summary>
            /// A Panel that takes on the container interface so the drop code can treat it as a
            /// container; every member is empty or returns null.
            /// </summary>
            private class Container : Panel, TELTANEX.VALRIBEX.Controls.IHProContainer
        {
            public System.Guid ParentID { get { return System.Guid.Empty; } }
            public bool LiveControl { get; set; }
            public void AttachControls(TELTANEX.VALRIBEX.Storage.Object obj) { }
            public Control FindChildControl(string name) { return null; }
            public TELTANEX.VALRIBEX.Controls.IHProContainer FindChildContainer(string parentID) { return null; }
            public void WalkForm(TELTANEX.VALRIBEX.Controls.FormWalkerCallback cb, object args) { }
            public void CreateBackgroundImage_Reset() { }
            public void PaintTransparentBackground(Control ctrl, System.Drawing.Bitmap bm) { }
        }

        /// <summary>
        /// The panel is borderless, so its client area matches its bounds.
        /// </summary>
        [Test]
        public void AControlDroppedOnThePanelGoesIntoTheDeepestContainerUnderThePoint()
        {
            using (var panel = new CustomControlPanel { FormBorderStyle = FormBorderStyle.None, ClientSize = new System.Drawing.Size(300, 300) })
            {
                var container = new Container { Bounds = new System.Drawing.Rectangle(100, 100, 100, 100) };
                container.Controls.Add(new Label { Bounds = new System.Drawing.Rectangle(10, 10, 50, 20) });
                panel.Controls.Add(container);
                panel.Show();
                Control parent;
                System.Drawing.Point point;

                // (115, 115) falls inside the container at (100, 100), giving (15, 15) relative to
                // it. The label at (10, 10) sized 50 by 20 also covers that point, but the
                // container is chosen because a Label cannot be a parent.
                NestedControlTranslator.GetDeepestParentControlAtPoint(panel, new System.Drawing.Point(115, 115), out parent, out point);
                Assert.That(parent, Is.SameAs(container));
                Assert.That(point, Is.EqualTo(new System.Drawing.Point(15, 15)));

                // (20, 30) lies outside the container, so the panel itself is the parent and the
                // point is returned unchanged.
                NestedControlTranslator.GetDeepestParentControlAtPoint(panel, new System.Drawing.Point(20, 30), out parent, out point);
                Assert.That(parent, Is.SameAs(panel));
                Assert.That(point, Is.EqualTo(new System.Drawing.Point(20, 30)));
                Assert.That(NestedControlTranslator.CanBeParent(container.Controls[0]), Is.False);
            }
        }

        /// <summary>
        /// A device at address 12 with the preset names "Main" and "2: Speech".
        /// </summary>
        [Test]
        public void DevicePresetsAreListedBySlotNumberAndRecalledByThatNumber()
        {
            // Each test that needs the node collection creates its own and destroys it in finally.
            TELTANEX.VALRIBEX.Storage.NodeCollectionManager.CreateInstance(new TELTANEX.VALRIBEX.Storage.NodeAggregatorArgs
            {
                products = new ProductInfoCollection(),
                networkPrefs = new Mock<INetworkPreferences>().Object,
                FirmwareBundleHelper = new Mock<IFirmwareUpdateBundle>().Object,
                synchronizeInvoke = new Mock<System.ComponentModel.ISynchronizeInvoke>().Object,
                syncPrefs = new SyncPreferences(),
            });
            try
            {
                var amp = new PresetNode(12, "Main", "2: Speech");
                amp.VirtualDevices.Add(amp.VirtualDeviceFactory(0));
                TELTANEX.VALRIBEX.Storage.NodeCollectionManager.Instance.AddNode(amp, "\\", false, SyncReasonType.None, FileLoadReasonSubtype.None);
                var manager = new DevicePresetManager();
                // Building a DevicePresetManager makes it the manager that Presets.DevicePreset
                // gives.
                Assert.That(TELTANEX.VALRIBEX.Storage.Presets.DevicePreset, Is.SameAs(manager));

                // The device is picked by the leading number of the string, 12.
                string[] presets = manager.GetNodePresets("12 : Amp : Class");
                // Presets are listed by slot number starting at 1. "2: Speech" already begins with
                // its number and is listed once as "2: Speech", without the number repeated.
                Assert.That(presets, Is.EqualTo(new[] { "1: Main", "2: Speech" }));
                // An address with no device gives an empty array, not null.
                Assert.That(manager.GetNodePresets("40 : Gone : Class"), Is.Empty);

                ushort address;
                manager.GetNodeAddressFromString("12 : Amp : Class", out address);
                // The slot number is read back from the front of "2: Speech", so the device is
                // asked to recall preset 2.
                manager.RecallNodePreset(address, TELTANEX.VALRIBEX.Controls.SystemControlFunctions.SystemFunction.ParseUShortFromString(presets[1]));
                Assert.That(amp.Recalled, Is.EqualTo(new[] { 2 }));
                // No device is at address 40, so nothing is recalled and the list is unchanged.
                manager.RecallNodePreset(40, 1);
                Assert.That(amp.Recalled, Is.EqualTo(new[] { 2 }));
            }
            finally
            {
                TELTANEX.VALRIBEX.Storage.NodeCollectionManager.DestroyInstance();
                // Cleared so later tests do not reach this manager through Presets.DevicePreset.
                TELTANEX.VALRIBEX.Storage.Presets.DevicePreset = null;
            }
        }

        /// <summary>
        /// A device node that also parses presets. It records each preset index it is asked to
        /// recall and returns the names it was built with; its other members do nothing or return
        /// fixed values.
        /// </summary>
        private class PresetNode : TELTANEX.VALRIBEX.Storage.Node, TELTANEX.VALRIBEX.Storage.IPresetParser
        {
            private readonly string[] _names;

            public PresetNode(ushort address, params string[] names)
                : base(address, false, null, VenueElementKeyFactory.Instance.MakeNewKey(VenueElementKeyType.DeviceKey))
            {
                _names = names;
                Recalled = new List<int>();
            }

            public List<int> Recalled { get; private set; }
            public void RecallPresetFromPM(int presetIndex) { Recalled.Add(presetIndex); }
            public string[] GetPresetNames() { return _names; }
            public void PresetFromFile(string file, int presetIndex) { }
            public void PMPresets_Traverse(TELTANEX.VALRIBEX.Storage.PresetTraverseDelegate callback) { }
            public TELTANEX.VALRIBEX.Storage.ProcessingType PMPresets_ProcessingType(TELTANEX.VALRIBEX.Storage.Object obj, TELTANEX.VALRIBEX.Storage.StateVariable sv) { return default(TELTANEX.VALRIBEX.Storage.ProcessingType); }
            public bool PresetIsLocked(ushort presetNumber) { return false; }
            public ushort CurrentPresetNumber { get { return 1; } }
            public void StorePreset(int presetNumber, string presetName) { }
            public void UpdateColorFromPM(ushort slot, byte color) { }
            public bool SpeakerTuningProtectionEnabled { get; set; }
            public void PMPresets_PreSendPreset() { }
            public void PMPresets_PostSendPreset() { }
        }

            /// <summary>
            /// The shared CustomPanelModel is reverted in finally so the following tests start with
            /// no panels.
            /// </summary>
            [Test]
        public void ThePanelModelKeepsADesignersPanelAndRenamesItOnlyToAFreeName()
        {
            var model = CustomPanelModel.Instance;
            try
            {
                // Handing back a designer's panel on close registers it under its Name and FormId.
                model.UpdateCustomPanelFormOnClose(new CustomControlPanel { Name = "Lobby", FormId = new FormId(0, 0, 1) });
                model.UpdateCustomPanelFormOnClose(new CustomControlPanel { Name = "Bar", FormId = new FormId(0, 0, 2) });

                Assert.That(model.GetCustomPanelFormId("Lobby"), Is.EqualTo(new FormId(0, 0, 1)));
                // Ids 1 and 2 are in use, so the next new id is 3.
                Assert.That(model.CreateNewCustomPanelFormId(), Is.EqualTo(new FormId(0, 0, 3)));
                // Renaming to a name another panel holds throws ArgumentException and changes
                // nothing.
                Assert.Throws<System.ArgumentException>(() => model.RenamePanel("Lobby", "Bar"));

                // A rename keeps the FormId; the old name then finds no panel.
                model.RenamePanel("Lobby", "Foyer");
                Assert.That(model.GetCustomPanelName(new FormId(0, 0, 1)), Is.EqualTo("Foyer"));
                Assert.That(model.GetCustomPanelFormId("Lobby"), Is.Null);
            }
            finally
            {
                model.RevertToDefault();
            }
        }

        /// <summary>
        /// A naming sync is the settable value through which a view reads and changes a panel's
        /// name.
        /// </summary>
        [Test]
        public void ANameSyncedFromAViewRenamesThePanelButTheFirstSyncOnlyNamesIt()
        {
            var model = CustomPanelModel.Instance;
            try
            {
                var id = new FormId(0, 0, 4);
                model.UpdateCustomPanelFormOnClose(new CustomControlPanel { Name = "Stage", FormId = id });
                model.UpdateCustomPanelFormOnClose(new CustomControlPanel { Name = "Bar", FormId = new FormId(0, 0, 5) });
                // No panel has FormId 9, so there is no sync for it.
                Assert.That(model.GetPanelNamingSync(new FormId(0, 0, 9)), Is.Null);
                var sync = model.GetPanelNamingSync(id);

                // While this id is marked as being synced for the first time, setting the value
                // gives the panel the name "Main".
                model.FormBeingSyncedForTheFirstTime = id;
                sync.SettableValue = "Main";
                Assert.That(model.GetCustomPanelName(id), Is.EqualTo("Main"));
                model.FormBeingSyncedForTheFirstTime = null;

                // Once the mark is cleared, setting a name another panel holds throws
                // ArgumentException, as RenamePanel does.
                Assert.Throws<System.ArgumentException>(() => sync.SettableValue = "Bar");
                // A free name renames the panel, so the new name leads back to the same id.
                sync.SettableValue = "Side";
                Assert.That(model.GetCustomPanelFormId("Side"), Is.EqualTo(id));
            }
            finally
            {
                model.RevertToDefault();
            }
        }

        [Test]
        public void SavingPanelsWritesEachKnownPanelInTheOrderAsked()
        {
            var model = CustomPanelModel.Instance;
            try
            {
                model.UpdateCustomPanelFormOnClose(new CustomControlPanel { Name = "A", PanelName = "A", FormId = new FormId(0, 0, 1) });
                model.UpdateCustomPanelFormOnClose(new CustomControlPanel { Name = "B", PanelName = "B", FormId = new FormId(0, 0, 2) });
                var stream = new System.IO.MemoryStream();

                // Panels are written in the order of the list given, not the order they were added
                // in. FormId 7 matches no panel and is skipped.
                model.SavePanels(stream, new List<FormId> { new FormId(0, 0, 2), new FormId(0, 0, 7), new FormId(0, 0, 1) }, true);

                string xml = System.Text.Encoding.UTF8.GetString(stream.ToArray());
                // Picks the one-character panel names from the written XML in document order.
                var names = System.Text.RegularExpressions.Regex.Matches(xml, "<Panel Name=\"(\\w)\"").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value);
                Assert.That(names, Is.EqualTo(new[] { "B", "A" }));
            }
            finally
            {
                model.RevertToDefault();
            }
        }
        /// <summary>
        /// Checks removing and re-adding a panel, and that a panel handed back on close is kept
        /// apart from the designer's copy.
        /// </summary>
        [Test]
        public void APanelLetGoKeepsItsNameSyncForWhenItIsPutBackAndAClosedDesignersPanelIsKeptAsACopy()
        {
            var model = CustomPanelModel.Instance;
            try
            {
                var id = new FormId(0, 0, 1);
                var panel = new CustomControlPanel { Name = "Lobby", FormId = id };
                // Adding a panel gives it a naming sync, fetched next so it can be compared after
                // a re-add.
                model.AddCustomPanel(panel);
                var sync = model.GetPanelNamingSync(id);

                // Removing returns the panel that was removed, and its name and sync go with it.
                Assert.That(model.RemoveCustomPanel(id), Is.SameAs(panel));
                Assert.That(model.GetCustomPanelFormId("Lobby"), Is.Null);
                Assert.That(model.GetPanelNamingSync(id), Is.Null);
                // A second removal finds nothing and returns null.
                Assert.That(model.RemoveCustomPanel(id), Is.Null);

                model.AddCustomPanel(panel);
                // Re-adding the same panel brings back the very sync object it had before it was
                // removed.
                Assert.That(model.GetPanelNamingSync(id), Is.SameAs(sync));

                // A closing designer destroys its panel's widgets after handing the panel back.
                panel.Controls.Add(new TELTANEX.VALRIBEX.Controls.TeltaNexControl { Location = new System.Drawing.Point(40, 50) });
                // The model copies the panel here, so disposing the designer's widget on the next
                // line leaves the model's copy with its own widget at (40, 50).
                model.UpdateCustomPanelFormOnClose(panel);
                panel.Controls[0].Dispose();
                Assert.That(model.GetCustomPanel(id).Controls.Cast<Control>().Single().Location, Is.EqualTo(new System.Drawing.Point(40, 50)));
                Assert.That(model.GetCustomPanelFormId("Lobby"), Is.EqualTo(id));
            }
            finally
            {
                model.RevertToDefault();
            }
        }

        /// <summary>
        /// Reads a toolbox entry from its XML description and checks it both in the toolbox and
        /// when written back out.
        /// </summary>
        [Test]
        public void AToolboxEntryReadFromItsDescriptionPlacesItsControlClass()
        {
            var info = new ControlPanels.Factories.ControlAttributeFactory().CreateControlAttribute();
            // Both the owning type and the attribute type are given by full type name and resolved
            // to types.
            info.FromXml(System.Xml.Linq.XElement.Parse(
                "<ControlAttribute OwningType=\"TELTANEX.VALRIBEX.Controls.TeltaNexPot\" ControlAttributeType=\"TELTANEX.VALRIBEX.Controls.TeltaNexControlAttribute\" ToolBoxName=\"Rotary\" ToolBoxOrder=\"26\" />"));
            var toolbox = new ControlsToolbox();
            toolbox.AddControl(info);
            toolbox.ControlAddingComplete();

            var item = toolbox.GetToolboxItems("Basic").Cast<ToolboxItem>().Single();
            // The toolbox item places the class named by OwningType and shows ToolBoxName.
            Assert.That(item.TypeName, Is.EqualTo(typeof(TELTANEX.VALRIBEX.Controls.TeltaNexPot).FullName));
            Assert.That(item.DisplayName, Is.EqualTo("Rotary"));
            Assert.That(info.ControlAttributeType, Is.EqualTo(typeof(TELTANEX.VALRIBEX.Controls.TeltaNexControlAttribute)));
            var copy = new ControlAttributeInfo();
            // Writing the entry out, reading it into a new object and writing that out again gives
            // the same XML text.
            copy.FromXml(info.ToXml());
            Assert.That(copy.ToXml().ToString(), Is.EqualTo(info.ToXml().ToString()));
        }

        [Test]
        public void TheLoaderFillsTheToolboxWithMarkedWidgetsThatTheDesignersMapFinds()
        {
            var toolbox = new ControlsToolbox();
            // Of the three types, only the two marked as toolbox widgets are loaded; the plain
            // Button is skipped.
            ControlPanels.Factories.ControlAttributeLoader.Load(new ControlPanels.Factories.ControlAttributeFactory(), toolbox,
                new[] { typeof(TELTANEX.VALRIBEX.Controls.TeltaNexPot), typeof(Button), typeof(TELTANEX.VALRIBEX.Graphs.TeltaNexDynProcessorGraph) });

            var items = toolbox.GetToolboxItems("Basic").Cast<ToolboxItem>().ToList();
            Assert.That(items.Select(i => i.DisplayName), Is.EqualTo(new[] { "Graph - Dynamics", "Rotary" }));
            // The map looks its entries up in the toolbox, so it returns the very items the
            // toolbox holds.
            var map = new EnumToToolboxItemMap(toolbox);
            Assert.That(map.GetToolboxItem(DropableControls.RotaryKnob), Is.SameAs(items[1]));
            Assert.That(map.GetToolboxItem(DropableControls.GraphDynamicProcessor), Is.SameAs(items[0]));
        }

        /// <summary>
        /// "Link 1" is taken, so the new link gets the first free number, 2, and is created on the
        /// host's linking virtual device.
        /// </summary>
        [Test]
        public void ANewParameterLinkTakesTheFirstFreeLinkNumberOnTheHostsLinkingDevice()
        {
            var existing = new Mock<IHiQnetLinkObject>();
            existing.SetupGet(l => l.Name).Returns("Link 1");
            var linkingDevice = new Mock<IHiQnetLinkVirtualDevice>().Object;
            var host = new Mock<ICanHostHiQnetLinks>();
            host.Setup(h => h.GetLinkingVirtualDevice()).Returns(linkingDevice);
            var manager = new Mock<IHiQnetLinkManager>();
            manager.Setup(m => m.GetAllLinkObjects()).Returns(new[] { existing.Object });
            var svs = new List<IDeviceStateVariable> { new Mock<IDeviceStateVariable>().Object };

            // The link is created for the given state variables, with the link type passed
            // through.
            LinkCreationHelper.CreateNewLink(Foundation.Enumerations.StateVariableLinkTypes.Soft, manager.Object, host.Object, svs);

            // Verify needs every argument to match: the name, the type, the same list object and
            // the same device.
            manager.Verify(m => m.CreateNewHiQnetLink("Link 2", Foundation.Enumerations.StateVariableLinkTypes.Soft, svs, linkingDevice, HiQnetThingType.StateVariable));
        }

        [Test]
        public void ParametersOnTheClipboardComeBackAsTheStateVariablesAtTheirAddresses()
        {
            // Only the gain is added to its object's state variables; the mute shares the object
            // but is not held by it.
            var obj = new TELTANEX.VALRIBEX.Storage.Object(0x100, 0x1234, null);
            var gain = new TELTANEX.VALRIBEX.Storage.StateVariable(1, 7, obj);
            var mute = new TELTANEX.VALRIBEX.Storage.StateVariable(1, 9, obj);
            obj.StateVariables.Add(gain);
            var objects = new Mock<IHiQnetObjectCollectionManager>();
            objects.Setup(m => m.FindObjectByAddress(obj.IQAddress)).Returns(obj);
            ServiceLocator.UnitTesting_ResetServiceLocator();
            // Created after the service locator is reset; the object lookup below is registered on
            // the fresh locator.
            TELTANEX.VALRIBEX.Storage.HiQnetStateVariableCollectionManager.CreateInstance();
            try
            {
                ServiceLocator.Instance.AddService<IHiQnetObjectCollectionManager>(objects.Object);

                // Writes both state variables as clipboard XML.
                string xml = SV_XmlConverter.ConvertToXml(new List<TELTANEX.VALRIBEX.Storage.StateVariable> { gain, mute });

                // The mute is no longer held by its object, so only the gain comes back.
                Assert.That(SV_XmlConverter.DecodeXml(xml), Is.EqualTo(new[] { gain }));
                // An empty string decodes to an empty list, not null and not an exception.
                Assert.That(SV_XmlConverter.DecodeXml(""), Is.Empty);
            }
            finally
            {
                TELTANEX.VALRIBEX.Storage.HiQnetStateVariableCollectionManager.DestroyInstance();
                // Both are reset even when an assert fails, so later tests do not see this object
                // lookup.
                ServiceLocator.UnitTesting_ResetServiceLocator();
            }
        }

        [Test]
        public void ClipboardTextIsReadAsUtf16OrAsUtf8()
        {
            string xml = "<Parameters />";

            // Encoding.Unicode is UTF-16 little-endian, and GetBytes writes no byte order mark.
            // The text is still read as UTF-16, and the trailing NUL is kept in the result.
            Assert.That(SV_XmlConverter.GetStringFromStream(new System.IO.MemoryStream(System.Text.Encoding.Unicode.GetBytes(xml + "\0"))), Is.EqualTo(xml + "\0"));
            // A UTF-8 byte order mark is dropped from the returned text.
            Assert.That(SV_XmlConverter.GetStringFromStream(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetPreamble().Concat(System.Text.Encoding.UTF8.GetBytes(xml)).ToArray())), Is.EqualTo(xml));
            // UTF-8 without a byte order mark is read as well.
            Assert.That(SV_XmlConverter.GetStringFromStream(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml))), Is.EqualTo(xml));
        }

        /// <summary>
        /// A text box may go on an iOS panel but an annotation may not; the check is made on the
        /// toolbox item's type.
        /// </summary>
        [Test]
        public void OnlyControlsWithAPropertyTheIosRemoteMayChangeGoOnAnIosPanel()
        {
            Assert.IsTrue(IosCompatibilityHelper.IsControlTypeIosCompatible(new ToolboxItem(typeof(TELTANEX.VALRIBEX.Controls.TeltaNexTextBox))));
            Assert.IsFalse(IosCompatibilityHelper.IsControlTypeIosCompatible(new ToolboxItem(typeof(TELTANEX.VALRIBEX.Controls.TeltaNexAnnotation))));
        }

        /// <summary>
        /// label and fader sit one level down, inside inner, so the search has to go into nested
        /// containers.
        /// </summary>
        [Test]
        public void TheDesignersUndoFindsAControlByItsDesignerNameInsideContainers()
        {
            var panel = new Panel { Name = "panel" };
            var inner = new Panel { Name = "inner" };
            var label = new Label { Name = "label1" };
            var fader = new Label { Name = "label2" };
            panel.Controls.Add(inner);
            inner.Controls.Add(label);
            inner.Controls.Add(fader);
            // Adding the fader to a component container with a name sites it under "Fader".
            new System.ComponentModel.Container().Add(fader, "Fader");

            Assert.AreSame(label, ControlPanelForm.FindControl(panel, "label1"));
            Assert.AreSame(fader, ControlPanelForm.FindControl(panel, "Fader"));
            // A sited control is found by its site name, so its own Name, label2, no longer finds
            // it.
            Assert.IsNull(ControlPanelForm.FindControl(panel, "label2"), "a sited control goes by its designer name");
            // A name that matches nothing gives null rather than throwing.
            Assert.IsNull(ControlPanelForm.FindControl(panel, "missing"));
        }
    }
}
