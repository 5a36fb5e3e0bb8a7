/*
 * Tests the panel control classes. It covers saving a control to XML and reading it back, property
 * grid converters, live mode and child lookup on a panel form, the text CRC, and keyboard and
 * mouse handling in the text and list box components. It also covers system functions that open
 * master panels, device state logic over venue nodes, the control link manager, state-variable
 * widgets and locale-aware number display. Services the code finds at run time come from Moq mocks
 * placed in the shared service locator or static application fields. Tests that change the locator
 * reset it in finally blocks so registrations do not carry into later tests.
 */
using System.Linq;
using System.Drawing;
using System.IO;
using System.Xml;
using NUnit.Framework;
using TELTANEX.VALRIBEX.Controls;

namespace PMShell.Tests
{
    [TestFixture]
    public class ControlsTests
    {
        /// <summary>
        /// Writes the control inside Panel and Control elements, so ReadControl and the
        /// end-of-element test can look for the Control element again.
        /// </summary>
        private static string WriteControl(TeltaNexControl ctrl)
        {
            var sw = new StringWriter();
            var w = new XmlTextWriter(sw);
            w.WriteStartElement("Panel");
            w.WriteStartElement("Control");
            ctrl.ToXml(w);
            w.WriteEndElement();
            w.WriteEndElement();
            w.Flush();
            return sw.ToString();
        }

        private static TeltaNexControl ReadControl(string xml)
        {
            var r = new XmlTextReader(new StringReader(xml));
            // Advances the reader until it stands on the Control start element, the position
            // FromXml is handed in every test here.
            while (r.Read() && !(r.NodeType == XmlNodeType.Element && r.Name == "Control"))
            {
            }
            var ctrl = new TeltaNexControl();
            ctrl.FromXml(r);
            return ctrl;
        }

        [Test]
        public void PanelFileKeepsAControlsLayoutAndLook()
        {
            var ctrl = new TeltaNexControl
            {
                Size = new Size(40, 120),
                Location = new Point(7, 9),
                BackColor = Color.DarkBlue,
                ForeColor = Color.Yellow,
                ToolTipText = "Main level",
                TeltaNexLocked = true,
                Format = "0.0"
            };

            // Round-trips the control through XML text and into a new, separate instance.
            var copy = ReadControl(WriteControl(ctrl));

            Assert.AreEqual(new Size(40, 120), copy.Size);
            Assert.AreEqual(new Point(7, 9), copy.Location);
            // Color equality also compares whether a color is a named color, so ARGB values are
            // compared instead.
            Assert.AreEqual(Color.DarkBlue.ToArgb(), copy.BackColor.ToArgb());
            Assert.AreEqual(Color.Yellow.ToArgb(), copy.ForeColor.ToArgb());
            Assert.AreEqual("Main level", copy.ToolTipText);
            Assert.IsTrue(copy.TeltaNexLocked);
            Assert.AreEqual("0.0", copy.Format);
        }

        [Test]
        public void ReadingStopsAtTheEndOfItsOwnControlElement()
        {
            // An extra Next element follows the control so the test can tell whether FromXml reads
            // past its own end tag.
            string xml = WriteControl(new TeltaNexControl { ToolTipText = "first" })
                .Replace("</Panel>", "<Next>after</Next></Panel>");
            var r = new XmlTextReader(new StringReader(xml));
            while (r.Read() && r.Name != "Control")
            {
            }
            new TeltaNexControl().FromXml(r);

            // FromXml leaves the reader on the Control end element, so whatever reads the panel
            // continues from there and still finds Next.
            Assert.AreEqual(XmlNodeType.EndElement, r.NodeType);
            Assert.AreEqual("Control", r.Name);
        }

        [Test]
        public void AnUnreadableValueLeavesTheControlsOwn()
        {
            // Rewrites the saved color as text that names no color. The read must skip that value
            // and keep the default instead of failing the whole control; the Replace relies on the
            // color being written as the element text Red.
            string xml = WriteControl(new TeltaNexControl { BackColor = Color.Red })
                .Replace("<BackColor>Red</BackColor>", "<BackColor>no colour</BackColor>");
            var fresh = new TeltaNexControl();

            var copy = ReadControl(xml);

            Assert.AreEqual(fresh.BackColor, copy.BackColor);
        }

        [Test]
        public void ThePropertyGridShowsFractionsAsPercentagesAndReadsThemBack()
        {
            var percent = new PercentDblConverter();
            var labels = new StringArrayConverter();

            // Fractions print as percentages with a % sign: 0.625 gives 62.5%. Reading accepts
            // surrounding spaces and a missing % sign and divides by 100 either way, so " 30 %"
            // and "30" both give 0.3.
            Assert.AreEqual("62.5%", percent.ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, 0.625));
            Assert.AreEqual(0.3, (double)percent.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, " 30 %"), 1e-9);
            Assert.AreEqual(0.3, (double)percent.ConvertFromString(null, System.Globalization.CultureInfo.InvariantCulture, "30"), 1e-9);
            // Comma-separated labels are split and each is trimmed, so the space before 0 is
            // dropped.
            Assert.AreEqual(new[] { "-inf", "0", "10" }, labels.ConvertFromString("-inf, 0,10"));
            Assert.AreEqual("(none)", new ImageInfoConverter().ConvertToString(new ImageInfoItem()));
        }

        /// <summary>
        /// A plain control that implements ILiveControl, used to see whether the form passes its
        /// live flag on to children.
        /// </summary>
        private class LiveWidget : System.Windows.Forms.Control, Foundation.Interfaces.ILiveControl
        {
            public bool LiveControl { get; set; }
        }

        [Test]
        public void APanelWindowGoesLiveWithItsWidgetsAndFindsANestedOneByName()
        {
            var form = new TeltaNexFormBase();
            var widget = new LiveWidget();
            var group = new System.Windows.Forms.Panel();
            var nested = new TeltaNexControl { Name = "Gain" };
            group.Controls.Add(nested);
            form.Controls.Add(widget);
            form.Controls.Add(group);
            TeltaNexFormBase hosted = null;
            form.FormHosted += f => hosted = f;

            // Setting LiveControl on the form also sets it on child controls that implement
            // ILiveControl.
            form.LiveControl = true;
            // The hosted callback raises FormHosted with the form itself.
            form.FormHostedCallback();

            Assert.IsTrue(widget.LiveControl);
            // FindChildControl also searches inside nested containers, here the Panel holding
            // Gain, and gives null for an unknown name.
            Assert.AreSame(nested, form.FindChildControl("Gain"));
            Assert.IsNull(form.FindChildControl("Trim"));
            Assert.AreSame(form, hosted);
            Assert.IsFalse(form.CanRecycle(new TeltaNexFormBase()));
        }

        [Test]
        public void TheTextCacheCrcIsTheStandardCrc32AndTellsTextsApart()
        {
            var crc = new Crc32();
            uint check = 0, other = 0;
            // The running CRC starts at 0 and is updated through the ref argument.
            crc.StringCrc32("123456789", ref check);
            crc.StringCrc32("123456780", ref other);
            // 0xCBF43926 is the standard CRC-32 check value for the ASCII string 123456789, so
            // this class computes standard CRC-32; a one-digit change must give a different value.
            Assert.AreEqual(0xCBF43926u, check);
            Assert.AreNotEqual(check, other);
        }

        private static TextBoxComp EditBox(string text, int maxLength = 32767)
        {
            // Each box gets a fixed size, and the default max length of 32767 leaves typing
            // unlimited unless a test passes a smaller one.
            var box = new TextBoxComp(new System.Windows.Forms.Control(), 2) { Size = new Size(200, 24), MaxLength = maxLength };
            box.Text = text;
            return box;
        }

        private static void Type(TextBoxComp box, string keys)
        {
            // Each character arrives as its own key press, backspace included as \b.
            foreach (char c in keys)
                box.OnKeyPress(new System.Windows.Forms.KeyPressEventArgs(c));
        }

        [Test]
        public void TypingInTheTextBoxReplacesTheSelectionAndStopsAtMaxLength()
        {
            var box = EditBox("Gain 10");
            // Entering the box selects all of its text, so the first typed key replaces "Gain 10".
            box.OnEnter(System.EventArgs.Empty);
            Type(box, "Trim");
            Assert.AreEqual("Trim", box.Text);

            box = EditBox("abcd", 6);
            // Without entering, the caret sits at the end of the text, so typing appends. A max
            // length of 6 lets only e and f fit after abcd; g and h are dropped. Two backspaces
            // then remove f and e.
            Type(box, "efgh");
            Assert.AreEqual("abcdef", box.Text);
            Type(box, "\b\b");
            Assert.AreEqual("abcd", box.Text);
        }

        [Test]
        public void ArrowKeysMoveTheCaretAndShiftSelectsWhatDeleteRemoves()
        {
            var box = EditBox("level");
            // Home moves the caret to 0, and each Shift+Right extends the selection by one
            // character, over l and e, which Delete removes to leave "vel".
            Assert.IsTrue(box.ProcessDialogKey(System.Windows.Forms.Keys.Home));
            box.ProcessDialogKey(System.Windows.Forms.Keys.Right | System.Windows.Forms.Keys.Shift);
            box.ProcessDialogKey(System.Windows.Forms.Keys.Right | System.Windows.Forms.Keys.Shift);
            Assert.AreEqual(0, box.SelectionStart);
            Assert.AreEqual(2, box.SelectionLength);
            Assert.IsTrue(box.ProcessDialogKey(System.Windows.Forms.Keys.Delete));
            Assert.AreEqual("vel", box.Text);
            // Tab is not handled, so it stays free to move focus.
            Assert.IsFalse(box.ProcessDialogKey(System.Windows.Forms.Keys.Tab));
        }

        [Test]
        public void AReadOnlyTextBoxTakesNoTyping()
        {
            var box = EditBox("fixed");
            // With writing off, the key press is left unhandled, Delete is refused and the text is
            // unchanged.
            box.IsWriteable = false;
            var press = new System.Windows.Forms.KeyPressEventArgs('x');
            box.OnKeyPress(press);
            Assert.IsFalse(press.Handled);
            Assert.IsFalse(box.ProcessDialogKey(System.Windows.Forms.Keys.Delete));
            Assert.AreEqual("fixed", box.Text);
        }

        [Test]
        public void EnterIsLeftToTheWidgetThatCommitsTheValue()
        {
            var box = EditBox("12");
            var enter = new System.Windows.Forms.KeyPressEventArgs('\r');
            // Enter is neither handled nor added to the text, leaving it to the owning widget.
            box.OnKeyPress(enter);
            Assert.IsFalse(enter.Handled);
            Assert.AreEqual("12", box.Text);
        }

        /// <summary>
        /// Owner that records every index the list asks it to select in Chosen while passing it on
        /// to the list.
        /// </summary>
        private class ListOwner : System.Windows.Forms.Control, IHProHasListBoxComp
        {
            public ListBoxComp List;
            public int Chosen = -1;

            public int SelectedIndex
            {
                get { return List.SelectedIndex; }
                set { Chosen = value; List.SelectedIndex = value; }
            }
        }

        private static ListOwner ListOf(int count)
        {
            var owner = new ListOwner();
            // The height is 4 plus five rows, each the default font height plus 2, so exactly five
            // rows fit; the keyboard test asserts VisibleRows is 5.
            owner.List = new ListBoxComp(owner, 2, 15) { Size = new Size(120, 4 + 5 * (System.Windows.Forms.Control.DefaultFont.Height + 2)) };
            var items = new System.Collections.Generic.List<DiscreteItem>();
            for (int i = 0; i < count; i++)
                items.Add(new DiscreteItem("Item " + i, i.ToString()));
            owner.List.Items = items;
            return owner;
        }

        [Test]
        public void ClickingARowChoosesItThroughTheOwner()
        {
            var owner = ListOf(3);
            int row = owner.List.ItemHeight;
            // The click y is 2 plus one and a half rows, which lands in the middle of row 1. The
            // list selects by setting the owner's SelectedIndex, which is why Chosen records 1.
            owner.List.OnMouseDown(new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, 10, 2 + row + row / 2, 0));
            Assert.AreEqual(1, owner.Chosen);
            Assert.AreEqual(1, owner.List.SelectedIndex);
            // A point at 2 plus four rows falls in row 4, which does not exist with three items,
            // so IndexFromPoint gives -1.
            Assert.AreEqual(-1, owner.List.IndexFromPoint(new Point(10, 2 + 4 * row)));
        }

        [Test]
        public void KeysAndTheWheelKeepTheSelectionInViewAndInRange()
        {
            var owner = ListOf(20);
            Assert.AreEqual(5, owner.List.VisibleRows);
            // End selects the last of 20 items and scrolls until it is the bottom visible row: top
            // index 19 - 5 + 1 = 15.
            owner.List.ProcessDialogKey(System.Windows.Forms.Keys.End);
            Assert.AreEqual(19, owner.Chosen);
            Assert.AreEqual(15, owner.List.TopIndex);
            // Down at the last item keeps the selection at 19.
            owner.List.ProcessDialogKey(System.Windows.Forms.Keys.Down);
            Assert.AreEqual(19, owner.List.SelectedIndex);
            // One upward wheel notch, delta 120, scrolls the top index from 15 to 12, three rows.
            owner.List.OnMouseWheel(new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, 0, 0, 120));
            Assert.AreEqual(12, owner.List.TopIndex);
            // Selecting index 2, above the visible rows, scrolls so it becomes the top row.
            owner.List.SelectedIndex = 2;
            Assert.AreEqual(2, owner.List.TopIndex);
            // Swapping in an empty item list clears the selection, and Down is then not handled.
            owner.List.Items = new System.Collections.Generic.List<DiscreteItem>();
            Assert.AreEqual(-1, owner.List.SelectedIndex);
            Assert.IsFalse(owner.List.ProcessDialogKey(System.Windows.Forms.Keys.Down));
        }
            [Test]
        public void RuleTextsGiveTheNumberTheyBeginWith()
        {
            // The leading number is read after skipping spaces and stops at the first non-digit.
            // Text that does not start with a digit, or a number above the ushort limit of 65535
            // such as 70000, gives 0.
            Assert.AreEqual(12, TELTANEX.VALRIBEX.Controls.SystemControlFunctions.SystemFunction.ParseUShortFromString("12 : Amp : Class"));
            Assert.AreEqual(3, TELTANEX.VALRIBEX.Controls.SystemControlFunctions.SystemFunction.ParseUShortFromString(" 3 - Preset"));
            Assert.AreEqual(0, TELTANEX.VALRIBEX.Controls.SystemControlFunctions.SystemFunction.ParseUShortFromString("Lobby 2"));
            Assert.AreEqual(0, TELTANEX.VALRIBEX.Controls.SystemControlFunctions.SystemFunction.ParseUShortFromString("70000"));
        }

        /// <summary>
        /// Panel names the mock service reports. Tests add, rename or clear entries here, and the
        /// mock copies the list on every call, so changes show up at once.
        /// </summary>
        private static readonly System.Collections.Generic.List<string> s_masterPanels = new System.Collections.Generic.List<string>();

        /// <summary>
        /// Registers the mock name service only when the locator has none, so repeated calls reuse
        /// the first mock. Every call clears the names and installs a fresh notification mock in
        /// the static application field.
        /// </summary>
        private static Moq.Mock<Foundation.Interfaces.IMasterPanelNotification> MasterPanels()
        {
            if (Utilities.ServiceLocator.Instance.GetService<Foundation.Interfaces.IMasterPanelNamesAndIDs>() == null)
            {
                var names = new Moq.Mock<Foundation.Interfaces.IMasterPanelNamesAndIDs>();
                names.Setup(n => n.GetMasterPanelNames()).Returns(() => new System.Collections.Generic.List<string>(s_masterPanels));
                // The form id's last part is the name's index plus 1. A missing name gives -1,
                // which cast to uint and plus 1 wraps to 0.
                names.Setup(n => n.GetMasterPanelFormId(Moq.It.IsAny<string>())).Returns((string name) => new Utilities.FormId(0, 0, (uint)s_masterPanels.IndexOf(name) + 1));
                Utilities.ServiceLocator.Instance.AddService<Foundation.Interfaces.IMasterPanelNamesAndIDs>(names.Object);
            }
            s_masterPanels.Clear();
            var notification = new Moq.Mock<Foundation.Interfaces.IMasterPanelNotification>();
            Utilities.TeltaNexApplication.MasterPanelNotification = notification.Object;
            return notification;
        }

        [Test]
        public void TheFunctionDialogAddsAPanelFunctionRunOnReleaseAndLeavesTheGivenListAlone()
        {
            MasterPanels();
            s_masterPanels.Add("Stage");
            var given = new System.Collections.Generic.List<TELTANEX.VALRIBEX.Controls.SystemControlFunctions.SystemFunction>();
            using (var form = new TELTANEX.VALRIBEX.Controls.SystemControlFunctions.SystemFunctionForm(given, true, null))
            {
                // Shown so that its controls are created before they are looked up.
                form.Show();
                var combos = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OfType<System.Windows.Forms.ComboBox>(form.Controls));
                // The first combo box picks the function type.
                combos[0].SelectedItem = TELTANEX.VALRIBEX.Controls.SystemControlFunctions.SystemFunctionType.LaunchMasterPanel;
                // Unticking the form's only check box makes the new function one that is not an on
                // function, which the test name calls run on release.
                System.Linq.Enumerable.OfType<System.Windows.Forms.CheckBox>(form.Controls).Single().Checked = false;
                System.Linq.Enumerable.OfType<System.Windows.Forms.Button>(form.Controls).Single(b => b.Text == "Add").PerformClick();

                // Add goes into the form's own FunctionList, not into the list passed in, which
                // stays empty.
                Assert.AreEqual(0, given.Count);
                var added = (TELTANEX.VALRIBEX.Controls.SystemControlFunctions.LaunchMasterPanelFunction)form.FunctionList.Single();
                // The new function picks up Stage, the only master panel listed.
                Assert.AreEqual("Stage", added.PanelName);
                Assert.IsFalse(added.IsOnFunction);
            }
        }

        [Test]
        public void APanelFunctionIsReadBackFromThePanelFileAsItsKind()
        {
            MasterPanels();
            var function = new TELTANEX.VALRIBEX.Controls.SystemControlFunctions.LaunchMasterPanelFunction("Stage") { IsOnFunction = false };
            var sw = new StringWriter();
            // The function writes its own element inside a SystemFunction element.
            var w = new XmlTextWriter(sw) { Formatting = Formatting.Indented };
            w.WriteStartElement("SystemFunction");
            function.ToXml(w);
            w.WriteEndElement();
            w.Flush();

            var r = new XmlTextReader(new StringReader(sw.ToString()));
            // MoveToContent stands on SystemFunction, and Read steps onto the element the function
            // wrote, where FromXml begins.
            r.MoveToContent();
            r.Read();
            // FromXml on a base instance returns a new object of the kind named in the XML, not
            // the instance it is called on.
            var read = new TELTANEX.VALRIBEX.Controls.SystemControlFunctions.SystemFunction().FromXml(r, null);

            Assert.IsInstanceOf<TELTANEX.VALRIBEX.Controls.SystemControlFunctions.LaunchMasterPanelFunction>(read);
            Assert.AreEqual("Stage", read.PanelName);
            Assert.IsFalse(read.IsOnFunction);
            // A Type value the reader does not know gives null.
            var unknown = new XmlTextReader(new StringReader("<Function Type=\"Reboot\" />"));
            Assert.IsNull(new TELTANEX.VALRIBEX.Controls.SystemControlFunctions.SystemFunction().FromXml(unknown, null));
        }

        [Test]
        public void AMasterPanelFunctionOpensItsPanelOnlyWhileThePanelExistsAndFollowsARename()
        {
            var notification = MasterPanels();
            var display = new Moq.Mock<Utilities.IDisplayPanel>();
            Utilities.TeltaNexApplication.IDisplayPanel = display.Object;
            var function = new TELTANEX.VALRIBEX.Controls.SystemControlFunctions.LaunchMasterPanelFunction("Stage");
            var changes = new System.Collections.Generic.List<bool>();
            function.ConnectionChanged += changes.Add;

            // Stage is not yet a master panel, so Execute opens nothing.
            function.Execute();
            display.Verify(d => d.DisplayPanel(Moq.It.IsAny<Utilities.FormId>(), Moq.It.IsAny<bool>()), Moq.Times.Never());

            s_masterPanels.Add("Stage");
            // Once Stage is listed and PanelAdded fires, Execute shows it through the display
            // panel service with form id part 1 (index 0 plus 1) and false as the second argument.
            notification.Raise(n => n.PanelAdded += null, "Stage");
            function.Execute();
            display.Verify(d => d.DisplayPanel(Moq.It.Is<Utilities.FormId>(id => id.Obj == 1), false), Moq.Times.Once());

            s_masterPanels[0] = "Main";
            // A rename notice updates the function's panel name and leaves it connected.
            notification.Raise(n => n.PanelRenamed += null, "Stage", "Main");
            Assert.AreEqual("Main", function.PanelName);
            Assert.IsTrue(function.IsConnected);

            s_masterPanels.Clear();
            notification.Raise(n => n.PanelRemoved += null, "Main");
            // ConnectionChanged reported true on the add and false on the remove; the rename
            // reported nothing.
            Assert.AreEqual(new[] { true, false }, changes);
        }
            /// <summary>
            /// Mocks a node that also implements IAddressableDevice, with a fixed device state,
            /// address and discovered flag.
            /// </summary>
            private static Moq.Mock<Foundation.Interfaces.INode> Device(ushort address, Foundation.enDeviceState state, bool online = true)
        {
            var node = new Moq.Mock<Foundation.Interfaces.INode>();
            node.SetupGet(n => n.CurrentDeviceState).Returns(state);
            node.As<Foundation.Interfaces.IAddressableDevice>().SetupGet(n => n.IsDiscovered).Returns(online);
            node.As<Foundation.Interfaces.IAddressableDevice>().SetupGet(n => n.Address).Returns(address);
            return node;
        }

        /// <summary>
        /// Resets the locator and registers an aggregator that returns each given node by its
        /// address. Any other address gets Moq's default, null.
        /// </summary>
        private static void Venue(params Moq.Mock<Foundation.Interfaces.INode>[] nodes)
        {
            Utilities.ServiceLocator.UnitTesting_ResetServiceLocator();
            var aggregator = new Moq.Mock<Foundation.Interfaces.INodeAggregator>();
            foreach (var node in nodes)
            {
                ushort address = ((Foundation.Interfaces.IAddressableDevice)node.Object).Address;
                aggregator.Setup(a => a.GetByHiQnetAddress(address)).Returns(node.Object);
            }
            Utilities.ServiceLocator.Instance.AddService<Foundation.Interfaces.INodeAggregator>(aggregator.Object);
        }

        /// <summary>
        /// Builds a rule over nodes at addresses 1, 2 and 3, each written as address:name:class id,
        /// with the given events as its conditions.
        /// </summary>
        private static DeviceStateLogic Logic(string logic, params string[] events)
        {
            var stateLogic = new DeviceStateLogic { Logic = logic };
            stateLogic.Nodes.AddRange(new[] { "1:Amp A:5", "2:Amp B:5", "3:Amp C:5" });
            stateLogic.NodeEventList.AddRange(events);
            return stateLogic;
        }

        [Test]
        public void AStateLogicCountsTheDevicesInOneOfItsConditionsAgainstAllOneOrAShare()
        {
            Venue(Device(1, Foundation.enDeviceState.Fault), Device(2, Foundation.enDeviceState.Warning), Device(3, Foundation.enDeviceState.REGULAR));
            try
            {
                // Fault or warning matches 2 of the 3 devices, about 67%. So all fails, 60% passes
                // and 70% fails, and one passes on the faulted amp alone. All three are
                // discovered, so all online passes, and with no events nothing matches.
                Assert.IsFalse(Logic("all", DeviceStateLogic.FAULT_STR, DeviceStateLogic.WARNING_STR).Evaluate());
                Assert.IsTrue(Logic("one", DeviceStateLogic.FAULT_STR).Evaluate());
                Assert.IsTrue(Logic("60%", DeviceStateLogic.FAULT_STR, DeviceStateLogic.WARNING_STR).Evaluate());
                Assert.IsFalse(Logic("70%", DeviceStateLogic.FAULT_STR, DeviceStateLogic.WARNING_STR).Evaluate());
                Assert.IsTrue(Logic("all", DeviceStateLogic.ONLINE_STR).Evaluate());
                Assert.IsFalse(Logic("one").Evaluate());

                // With devices 1 to 3 all discovered, none is offline and no node is missing.
                var missing = Logic("one", DeviceStateLogic.OFFLINE_STR);
                Assert.IsFalse(missing.IsAnyNodeMissing());
                // Node 4 is not in the aggregator, so it counts as missing. It is not counted as
                // offline, so the rule is false, and its single reported state is false.
                missing.Nodes.Add("4:Gone:5");
                Assert.IsTrue(missing.IsAnyNodeMissing());
                Assert.IsFalse(missing.Evaluate());
                CollectionAssert.AreEqual(new[] { false }, missing.GetDeviceState("4:Gone:5").ConvertAll(d => d.State));
            }
            finally
            {
                Utilities.ServiceLocator.UnitTesting_ResetServiceLocator();
            }
        }

        [Test]
        public void AnActiveStateLogicTellsOnlyWhenItsOutcomeChanges()
        {
            var amp = Device(1, Foundation.enDeviceState.REGULAR);
            Venue(amp, Device(2, Foundation.enDeviceState.REGULAR), Device(3, Foundation.enDeviceState.REGULAR));
            var events = new Moq.Mock<Foundation.Interfaces.INodeEvents>();
            Utilities.ServiceLocator.Instance.AddService<Foundation.Interfaces.INodeEvents>(events.Object);
            try
            {
                // GoActive subscribes to device state events, and DeviceStateChanged is raised
                // only when the rule's outcome changes.
                var logic = Logic("one", DeviceStateLogic.FAULT_STR);
                int told = 0;
                logic.DeviceStateChanged += () => told++;
                logic.GoActive();

                amp.SetupGet(n => n.CurrentDeviceState).Returns(Foundation.enDeviceState.Fault);
                // Address 9 is not in the rule, so this event is not reported.
                events.Raise(e => e.DeviceStateChanged += null, (ushort)9, Foundation.enDeviceState.Fault);
                Assert.AreEqual(0, told);
                // The first event for amp 1 flips the outcome from false to true and is reported
                // once. The repeat leaves it true and is not reported.
                events.Raise(e => e.DeviceStateChanged += null, (ushort)1, Foundation.enDeviceState.Fault);
                events.Raise(e => e.DeviceStateChanged += null, (ushort)1, Foundation.enDeviceState.Fault);
                Assert.AreEqual(1, told);

                // After Deactivate, events are ignored, even one that would flip the outcome back
                // to false.
                logic.Deactivate();
                amp.SetupGet(n => n.CurrentDeviceState).Returns(Foundation.enDeviceState.REGULAR);
                events.Raise(e => e.DeviceStateChanged += null, (ushort)1, Foundation.enDeviceState.REGULAR);
                Assert.AreEqual(1, told);
            }
            finally
            {
                Utilities.ServiceLocator.UnitTesting_ResetServiceLocator();
            }
        }

        [Test]
        public void AStateLogicIsReadBackFromTheElementThatHoldsIt()
        {
            var logic = Logic("75%", DeviceStateLogic.CLIP_STR, DeviceStateLogic.LOCATE_STR);
            logic.EnableActivePresets = true;
            logic.ActivePreset.Event = "Device Preset";
            logic.ActivePreset.Qualifier = "1:Amp A:5";
            logic.ActivePreset.Action = "3";
            // ToXml gives the rule's own element, and FromXml is handed the element that contains
            // it.
            var holder = new System.Xml.Linq.XElement("OnStateLogic", logic.ToXml());

            var read = new DeviceStateLogic();
            read.FromXml(holder);

            Assert.AreEqual("75%", read.Logic);
            CollectionAssert.AreEqual(logic.Nodes, read.Nodes);
            CollectionAssert.AreEqual(logic.NodeEventList, read.NodeEventList);
            Assert.IsTrue(read.EnableActivePresets);
            Assert.AreEqual("3", read.ActivePreset.Action);
            // The inactive preset was never set and reads back with an empty action.
            Assert.AreEqual("", read.InactivePreset.Action);
            // Clip and locate count as standard device states; adding Mute makes the list
            // non-standard.
            Assert.IsTrue(read.AreDeviceStatesStandard());
            read.NodeEventList.Add("Mute");
            Assert.IsFalse(read.AreDeviceStatesStandard());
        }

        [Test]
        public void ANodeStringGivesItsAddressAndClassIdEvenWhenTheNameHasColons()
        {
            // The address is the text before the first colon and the class id the text after the
            // last, so colons inside the name do no harm. Text without a number in the expected
            // place gives 0.
            Assert.AreEqual(12, DeviceStateLogic.GetAddressFromNodeString("12:Amp: Left:261"));
            Assert.AreEqual(261, DeviceStateLogic.GetClassIDFromNodeString("12:Amp: Left:261"));
            Assert.AreEqual(0, DeviceStateLogic.GetAddressFromNodeString("Amp"));
            Assert.AreEqual(0, DeviceStateLogic.GetClassIDFromNodeString("12:Amp"));
        }

        /// <summary>
        /// Widget that records the change type of every object change it is told about.
        /// </summary>
        private class DeviceWidget : TeltaNexControl, IObjectChangedControl
        {
            public System.Collections.Generic.List<ulong> Changes = new System.Collections.Generic.List<ulong>();

            public void ObjectChanged(object sender, TELTANEX.VALRIBEX.Storage.Object obj, ulong type)
            {
                Changes.Add(type);
            }
        }

        [Test]
        public void ALinkedControlHearsOfItsDeviceComingOnlineUntilItIsRemoved()
        {
            // An empty aggregator is registered, so no device is found for any address.
            Venue();
            var events = new Moq.Mock<Foundation.Interfaces.INodeEvents>();
            try
            {
                // CreateInstance hooks the shared manager to the mocked node events.
                ControlLinkManager.CreateInstance(events.Object);
                var clm = ControlLinkManager.Instance;
                var widget = new DeviceWidget();
                clm.AddControl(new Utilities.IQNetAddress(5, 0, 0), widget);
                var online = new Moq.Mock<Foundation.Interfaces.IDetectedNode>();

                online.SetupGet(n => n.NodeAddress).Returns(6);
                // A node coming online at address 6 is ignored, because the widget is linked to
                // address 5.
                events.Raise(e => e.NodeOnline += null, online.Object);
                Assert.IsEmpty(widget.Changes);
                online.SetupGet(n => n.NodeAddress).Returns(5);
                events.Raise(e => e.NodeOnline += null, online.Object);
                CollectionAssert.AreEqual(new[] { ControlLinkManager.NodeChanged }, widget.Changes);
                // With no device in the venue there is no state variable for the address.
                Assert.IsNull(clm.StateVariable(new Utilities.IQNetAddress(5, 0, 0), 1));

                // After removal the offline event for address 5 reaches the widget no more, so its
                // count stays 1.
                clm.RemoveControl(widget);
                events.Raise(e => e.NodeOffline += null, online.Object);
                Assert.AreEqual(1, widget.Changes.Count);
            }
            finally
            {
                Utilities.ServiceLocator.UnitTesting_ResetServiceLocator();
            }
        }
            private static TELTANEX.VALRIBEX.Storage.StateVariable GainVariable()
        {
            // An integer gain variable ranging from -100 to 12 dB.
            return new TELTANEX.VALRIBEX.Storage.StateVariable(0x100, 4, null) { DataType = Foundation.eSvValueTypes.Int, Min = -100, Max = 12, UnitType = Foundation.eSvUnits.Gain_dB };
        }

        [Test]
        public void AWidgetWritesTypedTextToEachOfItsParametersAndShowsTheFirstInItsUnits()
        {
            var left = GainVariable();
            var right = GainVariable();
            var widget = new TeltaNexSVControl { Format = "0" };
            widget.StateVariableItems = new[] { new StateVariableItem(left), new StateVariableItem(right) };

            // The typed text is parsed once and written to every linked variable.
            widget.SVString = "-6 dB";

            Assert.AreEqual(-6.0, left.UnitValue);
            Assert.AreEqual(-6.0, right.UnitValue);
            Assert.AreEqual("-6 dB", widget.SVString);
            // Without units the same value shows as the bare number in the widget's format.
            widget.DisplayUnits = false;
            Assert.AreEqual("-6", widget.SVString);
            Assert.IsTrue(widget.HasMultipleParameters);
        }

        [Test]
        public void AWidgetTakesNoInputForASensorAndShowsNothingItMayNotRead()
        {
            var widget = new TeltaNexSVControl();
            // A widget with no variables reads as readable, not writeable and not greyed.
            Assert.IsTrue(widget.IsReadable);
            Assert.IsFalse(widget.IsWriteable);
            Assert.IsFalse(widget.Greyed);

            var meter = GainVariable();
            // A sensor variable cannot be written, so the widget takes no input and is greyed.
            meter.Flags = Foundation.SVFLAGS.Sensor;
            widget.StateVariableItems = new[] { new StateVariableItem(meter) };
            Assert.IsFalse(widget.IsWriteable);
            Assert.IsTrue(widget.Greyed);

            // Replacing the flags drops Sensor, so the variable becomes writeable while no longer
            // readable.
            meter.Flags = Foundation.SVFLAGS.svNoReadAccess;
            Assert.IsFalse(widget.IsReadable);
            Assert.IsTrue(widget.IsWriteable);
        }
    
        private class LocalWidget : TeltaNexControl
        {
            public bool Needs { get { return NeedsLocalization; } }

            public string Unit(string text) { return LocalizeUnitString(text); }

            public string Number(string text) { return FormatInCurrentLocale(text); }
        }

        [Test]
        public void PanelFileNumbersAreShownWithTheUsersDecimalSeparator()
        {
            // The culture belongs to the whole thread, so it is restored in finally.
            var saved = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                var widget = new LocalWidget();
                // German uses a comma as decimal separator, so a number written with a point is
                // rewritten and a unit after it is kept. Text holding no number passes through
                // unchanged.
                Assert.IsTrue(widget.Needs);
                Assert.AreEqual("-6,5 dB", widget.Unit("-6.5 dB"));
                Assert.AreEqual("0,25", widget.Number("0.25"));
                Assert.AreEqual("Off", widget.Unit("Off"));
                Assert.AreEqual("Low", widget.Number("Low"));
                // The invariant culture already uses a point, so no localizing is needed.
                System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
                Assert.IsFalse(widget.Needs);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = saved;
            }
        }
    

        [Test]
        public void AWidgetPlacesATypedThresholdInItsVariablesRange()
        {
            var widget = new TeltaNexSVControl();
            // With no variables, text comes back as given and any value maps to position 0.
            Assert.AreEqual("x", widget.SVStringValidate("x"));
            Assert.AreEqual(0.0, widget.SVValToPos(widget.SVStrToVal("-44 dB")));

            widget.StateVariableItems = new[] { new StateVariableItem(GainVariable()) };
            // 20 dB lies above the 12 dB maximum and is clamped to it. -44 dB sits halfway through
            // -100 to 12, since (-44 + 100) / 112 = 0.5.
            Assert.AreEqual("12 dB", widget.SVStringValidate("20 dB"));
            Assert.AreEqual(0.5, widget.SVValToPos(widget.SVStrToVal("-44 dB")), 1e-9);
        }
    }
}
